using System.Windows.Input;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// Defines an abstract dynamic workspace model interface. A dynamic workspace is a media workspace which is able to change its media view to a defined media view tag value e.g. panorama workspace can change between Panormama/RTS/...
    /// </summary>
    public interface IDynamicMediaWorkspaceViewModelBase
    {
        /// <summary>
        /// Requests a change of media view on the active workspace view model instance.
        /// </summary>
        ICommand ChangeMediaViewCommand { get; }
    }
}
