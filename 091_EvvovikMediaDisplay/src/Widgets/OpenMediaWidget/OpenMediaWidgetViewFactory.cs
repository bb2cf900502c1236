/*
 * Builds the view for an OpenMediaWidget by chaining injected factories: the widget becomes an
 * adapter, the adapter becomes an open-media model, and that model becomes a view model. The
 * result is wrapped in an OpenMediaWidgetViewModel, which is handed to the view factory.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{
    public class OpenMediaWidgetViewFactory : IWidgetViewFactory
    {
        private readonly Func<OpenMediaWidget, OpenMediaWidgetView> _viewFactory;

        public OpenMediaWidgetViewFactory(Func<OpenMediaWidgetViewModel, OpenMediaWidgetView> viewFactory,
            Func<IOpenMediaModelAdapter, OpenMediaModel> openMediaModelFactory,
            Func<IOpenMediaModel, OpenMediaViewModel> openMediaViewModelFactory, Func<OpenMediaWidget, OpenMediaModelToWidgetAdapter> adapterFactory)
        {
            // The chain is captured once in a closure, so each Create call runs all four factories
            // again for the given widget.
            _viewFactory = widget =>
            {
                var adapter = adapterFactory(widget);
                var openMediaModel = openMediaModelFactory(adapter);
                var openMediaViewModel = openMediaViewModelFactory(openMediaModel);
                var openMediaWidgetViewModel = new OpenMediaWidgetViewModel(widget, openMediaViewModel);
                return viewFactory(openMediaWidgetViewModel);
            };
        }


        public Type WidgetCreationType => typeof(OpenMediaWidget);

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The as-cast gives null for any other model type, and the assertion rejects it before
            // the chain runs.
            var widget = widgetModel as OpenMediaWidget;
            Assertion.NotNull(widget, () => widget);

            return _viewFactory(widget);
        }
    }
}
