using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// The view model of the workspace navigation, backed by the navigation manager.
    /// </summary>
    public interface IWorkspaceNavigationViewModel : IViewModel<IMediaWorkspaceNavigationManager>
    {
    }
}
