/*
 * Creates print button views for the widget type TWidget. TWidget is used only to report
 * WidgetCreationType. Create names the stored visualization info after the model's runtime type,
 * wraps the model in a PrintWidgetViewModel, and attaches that view model to a new
 * PrintWidgetView. The view gets the workflow manager it needs for its click guard.
 */
using System;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace Evvovik.Presentation.Reporting.Widgets
{
  public sealed class PrintWidgetViewFactory<TWidget> : IWidgetViewFactory
  {
    private readonly IPrintActionLocator _printActionLocator;
    private readonly IWorkflowManager _workflowManager;
    private CommandWidgetVisualizationInfo _visualizationInfo;

    public PrintWidgetViewFactory(IPrintActionLocator printActionLocator,
                                  IWorkflowManager workflowManager,
                                  CommandWidgetVisualizationInfo visualizationInfo)
    {
      _printActionLocator = printActionLocator;
      _workflowManager = workflowManager;
      _visualizationInfo = visualizationInfo;
    }

    public Type WidgetCreationType
    {
      get { return typeof (TWidget); }
    }

    public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
    {
      var widgetTypeName = widgetModel.GetType().ToString();
      // Takes the text after the last dot of the type name, so "A.B.ImagePrintWidget" becomes
      // "ImagePrintWidget". With no dot, LastIndexOf returns -1, and adding 1 gives 0, so the
      // whole string is kept.
      _visualizationInfo.Name = widgetTypeName.Substring(widgetTypeName.LastIndexOf('.') + 1);

      // The as cast yields null when the model is not an ICommandWidgetModel of TContext, and the
      // view model receives that null.
      var singleImagePrintWidgetViewModel = new PrintWidgetViewModel<TContext>(_printActionLocator, 
                                                                               widgetModel as ICommandWidgetModel<TContext>,
                                                                               _visualizationInfo);
      var singleImagePrintWidgetView = new PrintWidgetView(_workflowManager)
                                       {
                                         ViewModel = singleImagePrintWidgetViewModel
                                       };

      return singleImagePrintWidgetView;
    }

  }
}
