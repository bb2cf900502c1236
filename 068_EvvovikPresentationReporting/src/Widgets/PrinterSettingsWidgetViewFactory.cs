/*
 * Creates the printer settings widget view, always for the PrinterSettingsWidget type. The factory
 * keeps the visualization info, logger, user input controller and UI dispatcher context passed to
 * its constructor. Each call to Create builds a new view and a new PrinterSettingsWidgetViewModel
 * from those same stored objects. Setting ViewModel then makes the view model the view's
 * DataContext.
 */
using System;
using Evvovik.Business.Reporting;
using Evvovik.Business.Reporting.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
  public class PrinterSettingsWidgetViewFactory : IWidgetViewFactory
  {
    private readonly WidgetVisualizationInfo _visualizationInfo;
    private readonly ILoggerService _loggerService;
    private readonly IUserInputController _userInputController;
    private readonly IUIDispatcherContext _dispatcherContext;

    public PrinterSettingsWidgetViewFactory(WidgetVisualizationInfo visualizationInfo, 
                                            ILoggerService loggerService,
                                            IUserInputController userInputController,
                                            IUIDispatcherContext dispatcherContext)
    {
      _visualizationInfo = visualizationInfo;
      _loggerService = loggerService;
      _userInputController = userInputController;
      _dispatcherContext = dispatcherContext;
    }

    #region Implementation of IWidgetViewFactory

    public Type WidgetCreationType
    {
      get { return typeof(PrinterSettingsWidget); }
    }

    public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
    {
      var printerSettingsWidgetView = new PrinterSettingsWidgetView();

      // This is a direct cast, so a model that is not an IPrinterSettingsWidget throws
      // InvalidCastException here. PrintWidgetViewFactory instead uses an as cast, which yields
      // null in that case.
      var printerSettingsWidgetViewModel = new PrinterSettingsWidgetViewModel((IPrinterSettingsWidget)widgetModel, 
                                                                              _visualizationInfo, 
                                                                              _loggerService, 
                                                                              _userInputController,
                                                                              _dispatcherContext);
      // The view model is assigned after the view is constructed, so it becomes the view's
      // DataContext only from this point.
      printerSettingsWidgetView.ViewModel = printerSettingsWidgetViewModel;

      return printerSettingsWidgetView;
    }

    #endregion
  }

}
