using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Shows a dockable view while the current workspace wants it: on every workspace change the
    /// view is registered with the layout manager when <see cref="IsVisible"/> says so for the new
    /// workspace, and unregistered otherwise.
    /// </summary>
    public abstract class DockableViewVisibiltyControllerBase
    {
        private bool? _isVisible;

        protected DockableViewVisibiltyControllerBase(IOwsEventAggregator eventAggregator, ILayoutManager layoutManager)
        {
            EventAggregator = eventAggregator;
            LayoutManager = layoutManager;
            EventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(OnWorkspaceChanged, OwsThreadOption.UIThread, true);
        }

        protected IOwsEventAggregator EventAggregator { get; }

        protected ILayoutManager LayoutManager { get; }

        /// <summary>
        /// The view this controller shows and hides.
        /// </summary>
        protected abstract LayoutableView LayoutableView { get; }

        /// <summary>
        /// Whether the view is shown while the given workspace is current; never called with null.
        /// </summary>
        protected abstract bool IsVisible(LayoutableView layoutableView);

        /// <summary>
        /// Called after the view was shown or hidden.
        /// </summary>
        protected virtual void VisibilityChanged(bool isVisible)
        {
        }

        /// <summary>
        /// Registers or unregisters the view for the workspace (null: hidden) and reports a change.
        /// </summary>
        protected void UpdateVisibility(LayoutableView currentWorkspace)
        {
            var isVisible = currentWorkspace != null && IsVisible(currentWorkspace);
            var view = LayoutableView;
            if (view != null)
            {
                if (isVisible)
                {
                    LayoutManager.TryRegisterView(view);
                }
                else
                {
                    LayoutManager.TryUnregisterView(view);
                }
            }

            if (_isVisible == isVisible)
            {
                return;
            }

            _isVisible = isVisible;
            VisibilityChanged(isVisible);
        }

        private void OnWorkspaceChanged(LayoutableView currentWorkspace)
        {
            // The controller's own view may be a workspace; its registration must not hide it.
            if (currentWorkspace != null && ReferenceEquals(currentWorkspace, LayoutableView))
            {
                return;
            }

            UpdateVisibility(currentWorkspace);
        }
    }
}
