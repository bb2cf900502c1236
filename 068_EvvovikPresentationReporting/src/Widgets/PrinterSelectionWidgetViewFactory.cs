/*
 * Builds printer selection views for PrinterSelectionWidget models. Each new view gets a view
 * model over the widget and over the visualization info passed to this factory.
 */
using System;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    public class PrinterSelectionWidgetViewFactory : IWidgetViewFactory
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;

        public PrinterSelectionWidgetViewFactory(WidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;
        }

        public Type WidgetCreationType => typeof(Business.Reporting.PrinterSelectionWidget);

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The cast throws InvalidCastException when the widget model does not implement
            // IPrinterSelectionWidget.
            return new PrinterSelectionWidgetView()
            {
                ViewModel = new PrinterSelectionWidgetViewModel((IPrinterSelectionWidget)widgetModel, _visualizationInfo)
            };
        }
    }
}
