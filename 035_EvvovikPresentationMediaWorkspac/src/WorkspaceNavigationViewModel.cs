/*
 * Exposes the navigation manager as its model through a plain auto-property, while ViewModelBase
 * supplies the rest; setting Model raises no notification and hooks no handler here.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;


namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
    public class WorkspaceNavigationViewModel : ViewModelBase, IWorkspaceNavigationViewModel
    {
        #region Implementation of IViewModel<IMediaWorkspaceNavigationManager>
        /// <summary>
        /// Backing component
        /// </summary>
        public IMediaWorkspaceNavigationManager Model { get; set; }
        #endregion
    }
}
