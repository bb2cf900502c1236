/*
 * Exported for MEF composition, this view model creates its own model and adds the model's
 * computer entry to Items as the root of the folder tree.
 */
using System.ComponentModel.Composition;
using Evvovik.Sidexis.UIControls.OpenDialog.Model;

namespace Evvovik.Sidexis.UIControls.OpenDialog
{
  [Export]
  public class OpenDialogViewModel : OpenDialogViewModelBase
  {
    public OpenDialogViewModel()
    {
      Model = new OpenDialogModel();
      Items.Add(this.Model.GetComputer());
    }
  }
}
