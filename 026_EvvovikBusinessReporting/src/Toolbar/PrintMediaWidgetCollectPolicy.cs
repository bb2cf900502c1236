/*
 * Gathers toolbar widgets for print preview. When the workspace changes to a print-media view, or
 * a refresh event arrives, it asks the widget catalog for widgets registered to the print-preview
 * toolbar for the current model. It passes the resulting list to UpdateWidgetRequiredCallback. The
 * last non-null context is kept so a refresh can repeat the same query.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Business.Reporting.Toolbar
{
    public class PrintMediaWidgetCollectPolicy : IWidgetCollectPolicy
    {
        private readonly IWidgetCatalog _widgetCatalog;
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// Declared dynamic so that passing it back to CollectWidgets binds TContext to the stored
        /// object's runtime type rather than object. It starts as a plain object, so a refresh
        /// before any print view appears still passes a non-null context.
        /// </summary>
        private dynamic _lastKnowContext;

        public PrintMediaWidgetCollectPolicy(IOwsEventAggregator eventAggregator, IWidgetCatalog widgetCatalog)
        {
            _lastKnowContext = new object();
            _eventAggregator = eventAggregator;
            _widgetCatalog = widgetCatalog;
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(layoutableView =>
            {
                // Views that are not print-media views yield null through the null-conditional
                // chain, which CollectWidgets ignores, keeping the previous context.
                CollectWidgets((layoutableView.View as IPrintMediaView)?.ViewModel.Model);
            });

            _eventAggregator.GetEvent<RefreshCollectWidgets>().Subscribe(nothing =>
            {
                CollectWidgets(_lastKnowContext);
            });
        }

        public Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }

        private void CollectWidgets<TContext>(TContext context)
        {
            if(context == null)
            {
                return;
            }

            _lastKnowContext = context;
            var widgets = _widgetCatalog
                .Get<TContext>(context, availableToolbars =>
                    availableToolbars.Contains(ToolbarRegistrationCategory.PrintPreview)).ToList();
            UpdateWidgetRequiredCallback?.InvokeIfNotNull(widgets, context == null);
        }
    }
}
