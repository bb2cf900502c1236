/*
 * Builds printer selection widget views: the given model is wrapped in a new view model that
 * shares the visualization info passed in at construction, and that view model becomes the new
 * view's DataContext.
 */
using System;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Reporting.Widgets
{
    public class PrinterSelectionWidgetViewFactory : IWidgetViewFactory
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;

        public PrinterSelectionWidgetViewFactory(WidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;
        }

        public Type WidgetCreationType
        {
            get { return typeof(PrinterSelectionWidget); }
        }

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The cast through object converts the generic model to PrinterSelectionWidget; any
            // other model type throws at runtime.
            return new PrinterSelectionWidgetView
            {
                ViewModel = new PrinterSelectionWidgetViewModel((PrinterSelectionWidget)(object)widgetModel,_visualizationInfo)
            };
        }
    }
}
