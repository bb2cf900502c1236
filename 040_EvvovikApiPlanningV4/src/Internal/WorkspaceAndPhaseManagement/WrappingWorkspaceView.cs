/*
 * A content control that holds the extension's workspace view; its view model lives in
 * DataContext, so a DataContext of any other type reads back as null.
 */
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
  internal class WrappingWorkspaceView :
  System.Windows.Controls.ContentControl, IView<WrappingWorkspaceViewModel>
  {
    public WrappingWorkspaceViewModel ViewModel
    {
      get => DataContext as WrappingWorkspaceViewModel;
      set => DataContext = value;
    }
  }
}
