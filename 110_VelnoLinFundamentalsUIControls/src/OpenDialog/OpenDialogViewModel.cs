/*
 * Exported through MEF, it starts with a single root item taken from a new model's GetComputer.
 */
using System.ComponentModel.Composition;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog.Model;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog;

[Export]
public class OpenDialogViewModel : OpenDialogViewModelBase
{
    public OpenDialogViewModel()
    {
        Model = new OpenDialogModel();
        Items.Add(Model.GetComputer());
    }
}
