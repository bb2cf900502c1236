/*
 * Builds layoutable views for media management: for each call it resolves the view model and view
 * factories from the container, creates a view model from the model, a view from that view model,
 * and wraps the view with the category, help manager and description. When no dispatch is required
 * the work runs directly on the calling thread; otherwise it runs through the dispatcher context's
 * Invoke. The LayoutManager property only exposes the injected layout manager.
 */
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.MediaManagement
{
    public sealed class MediaManagementLayoutManager
    {
        private readonly IOwsContainer _container;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IHelpManager _helpManager;

        #region Public Api

        public ILayoutManager LayoutManager { get; }

        public MediaManagementLayoutManager(IOwsContainer container, ILayoutManager layoutManager, IUIDispatcherContext dispatcherContext, IHelpManager helpManager)
        {
            this._container = container;
            this.LayoutManager = layoutManager;
            this._dispatcherContext = dispatcherContext;
            this._helpManager = helpManager;
        }

        public LayoutableView CreateLayoutableView(ContextCategory category, IMediaManagementModel model, string description)
        {
            // The factories are resolved again on every call and are not stored in fields.
            var viewModelFactory = _container.Resolve<IMediaManagementViewModelFactory>();
            var viewFactory = _container.Resolve<IMediaManagementViewFactory>();

            if (_dispatcherContext.IsDispatchRequired == false)
            {
                return new LayoutableView(viewFactory.CreateView(viewModelFactory.CreateViewModel(model)), category, _helpManager, description);
            }
            LayoutableView result = null;
            // The delegate stores the new view in the captured local, and that local is returned
            // once Invoke has returned.
            _dispatcherContext.Invoke(() =>
                result = new LayoutableView(viewFactory.CreateView(viewModelFactory.CreateViewModel(model)), category, _helpManager, description)
            );
            return result;
        }

        #endregion Public Api
    }
}
