#pragma warning disable 1591

namespace Evvovik.Reporting.Widgets
{
    using System;

    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;

    /// <summary>
    /// Creates <see cref="PrinterSettingsWidgetView"/>s.
    /// </summary>
    public class PrinterSettingsWidgetViewFactory : IWidgetViewFactory
    {
        /// <summary>
        /// Describes how to visualize the widget in standalone mode (e.g. position at initial creation)
        /// </summary>
        private readonly WidgetVisualizationInfo _visualizationInfo;

        private readonly ILoggerService _loggerService;

        private readonly IUserInputController _userInputController;

        private readonly IUIDispatcherContext _dispatcherContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterSettingsWidgetViewFactory"/> class.
        /// </summary>
        public PrinterSettingsWidgetViewFactory(WidgetVisualizationInfo visualizationInfo,  ILoggerService loggerService, IUserInputController userInputController, IUIDispatcherContext dispatcherContext)
        {
            // The constructor keeps the shell services so that every view this factory creates
            // gets the same logger, input controller and dispatcher.
            _visualizationInfo = visualizationInfo;
            _loggerService = loggerService;
            _userInputController = userInputController;
            _dispatcherContext = dispatcherContext;
        }


        /// <summary>
        /// The type of widget that can be created.  This can be used by the WidgetFactoryManager to determine which IWidgetViewFactory to call.
        /// </summary>
        public System.Type WidgetCreationType
        {
            // The host matches a widget model to this factory by this type, so Create should only
            // be handed a PrinterSettingsWidget.
            get { return typeof(PrinterSettingsWidget); }
        }

        /// <summary>
        /// Creates an IWidgetView.
        /// </summary>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The cast throws InvalidCastException if widgetModel is not a PrinterSettingsWidget.
            // Each call builds a new view and view model pair, so no state is shared between
            // created views.
            return new PrinterSettingsWidgetView
                       {
                           ViewModel =
                               new PrinterSettingsWidgetViewModel((PrinterSettingsWidget)widgetModel, _visualizationInfo, _loggerService, _userInputController, _dispatcherContext)
                       };
        }
    }
}

#pragma warning restore 1591
