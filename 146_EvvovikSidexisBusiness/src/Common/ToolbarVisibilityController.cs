/*
 * Shows and hides a dockable toolbar through the layout manager and keeps its toolbar model in
 * step. The toolbar view is created on the first read of LayoutableView and then cached.
 * Visibility depends on whether the laid-out view is of type TVisibleView, and that result is also
 * written into the model. A lock-toolbars event, handled on the UI thread, is routed into the same
 * VisibilityChanged path.
 */
using VelnoLin.Shell.Contracts.Layout;
using static VelnoLin.Shell.Contracts.Layout.LayoutEvents;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Business.Common
{
    public class ToolbarVisibilityController<TVisibleView, TToolbarView>
        : DockableViewVisibiltyControllerBase, IToolbarVisibilityController where TVisibleView : class where TToolbarView : class, IView<IToolbarViewModel>
    {
        private readonly IToolbarModel _toolbarModel;
        private readonly ContextCategory _contextCategory;
        /// <summary>
        /// Null until LayoutableView is first read, then reused for the controller's lifetime.
        /// </summary>
        private LayoutableView _layoutableView;

        public ToolbarVisibilityController(ContextCategory contextCategory, IToolbarModel toolbarModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager)
            : base(eventAggregator, layoutManager)
        {
            _toolbarModel = toolbarModel;

            eventAggregator.GetEvent<LockToolbarsEvent>().Subscribe(OnLockToolbars, OwsThreadOption.UIThread);

            _contextCategory = contextCategory;
        }

        private void OnLockToolbars(LockToolbarsEventArguments eventArgs)
        {
            // A locked toolbar counts as hidden, so locking resets the widgets and unlocking asks
            // for a widget refresh.
            VisibilityChanged(!eventArgs.IsLocked);
        }

        protected override LayoutableView LayoutableView
        {
            get { return _layoutableView ?? (_layoutableView = LayoutManager.CreateLayoutableView<TToolbarView, IToolbarViewModel, IToolbarModel>(_contextCategory, _toolbarModel, null)); }
        }

        public IDockAbleViewCharacteristics DockAbleViewCharacteristics
        {
            get { return LayoutableView.View as IDockAbleViewCharacteristics; }
        }

        protected override bool IsVisible(LayoutableView layoutableView)
        {
            // A null layoutable view, or a view of any other type, counts as hidden.
            var isVisible = layoutableView != null && layoutableView.View is TVisibleView;

            _toolbarModel.IsVisible = isVisible; // MVP: Ad hoc until we have bindings to views controlled by a presenter/controller.

            return isVisible;
        }

        protected override void VisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                // Becoming visible publishes a refresh with no payload and leaves the widgets
                // untouched.
                EventAggregator.GetEvent<RefreshCollectWidgets>().Publish(null);
                return;
            }

            // Hiding resets every widget model held by the toolbar.
            _toolbarModel.Widgets.ForEach(widgetModel => widgetModel.Reset());
        }
    }
}
