/*
 * Holds nothing but its view model: the ViewModel property can be set and read freely, and nothing
 * is checked or raised when it changes.
 */
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
    public class WorkspaceNavigationView : IWorkspaceNavigationView, IView<IWorkspaceNavigationViewModel>
    {
        #region Implementation of IView<IWorkspaceNavigationViewModel>
        /// <summary>
        /// View Model instance belonging to the view
        /// </summary>
        public IWorkspaceNavigationViewModel ViewModel { get; set; }
        #endregion
    }
}
