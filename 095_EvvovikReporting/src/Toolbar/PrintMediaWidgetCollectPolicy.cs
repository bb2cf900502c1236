/*
 * Supplies print preview toolbar widgets by asking the widget catalog for the entries tagged with
 * the print preview category for a context, then passing them to UpdateWidgetRequiredCallback. The
 * context is the model behind a newly set print media view, and it is remembered so that
 * QueryWidgets can repeat the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Reporting.Toolbar
{
    internal class PrintMediaWidgetCollectPolicy : IWidgetCollectPolicy
    {
        private readonly IWidgetCatalog _widgetCatalog;
        private readonly IOwsEventAggregator _eventAggregator;

        public Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }

        private object _lastKnowContext;

        private void CollectWidgets<TContext>(TContext context)
        {
            // A null context returns early and keeps the previously remembered context.
            if (context == null)  return;
            _lastKnowContext = context;
            var widgets = _widgetCatalog.Get(context, _ => _.Contains(ToolbarRegistrationCategory.PrintPreview)).ToList();
            UpdateWidgetRequiredCallback?.Invoke(widgets, context == null);
        }

        private void OnLayoutableViewSet(LayoutableView layoutableView)
        {
            var printMediaView = layoutableView.View as PrintMediaView;
            CollectWidgets(printMediaView.GetValueOrDefault(_ => (PrintMediaModel)((PrintMediaViewModel)_.ViewModel).Model, null));
        }

        private void QueryWidgets(object nothing)
        {
            // The dynamic cast binds the generic call to the context's runtime type instead of
            // object.
            CollectWidgets((dynamic)_lastKnowContext);
        }
    }
}
