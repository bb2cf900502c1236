using System;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    /// <summary>
    /// Builds a button for a command widget.
    /// </summary>
    public class CommandWidgetViewFactory : IWidgetViewFactory
    {
        private readonly CommandWidgetVisualizationInfo _visualizationInfo;

        /// <summary>
        /// The visualization info may be null; the view model substitutes empty defaults.
        /// </summary>
        public CommandWidgetViewFactory(Type widgetCreationType, CommandWidgetVisualizationInfo visualizationInfo)
        {
            WidgetCreationType = widgetCreationType;
            _visualizationInfo = visualizationInfo;
        }

        public Type WidgetCreationType { get; }

        /// <summary>
        /// Null for a widget that is no command widget.
        /// </summary>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // Callers must handle null: only command widget models get a button.
            if (!(widgetModel is ICommandWidgetModel<TContext> commandWidgetModel))
            {
                return null;
            }

            // Every view gets its own view model, and that view model takes over the model's
            // single can-execute callback.
            return new ButtonWidgetView { ViewModel = new CommandWidgetViewModel<TContext>(commandWidgetModel, _visualizationInfo) };
        }
    }
}
