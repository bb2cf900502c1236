/*
 * A command widget view model that builds its context menu items from the located print actions.
 * It keeps only the actions whose SupportedType can take a TContext value. Each item's execute and
 * can-execute callbacks read the model's current context when they run, not when the item is
 * created.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace Evvovik.Presentation.Reporting.Widgets
{
  public sealed class PrintWidgetViewModel<TContext> : CommandWidgetViewModel<TContext>
  {
    public PrintWidgetViewModel(IPrintActionLocator printActionLocator, ICommandWidgetModel<TContext> widgetModel,
                                CommandWidgetVisualizationInfo visualizationInfo) : base(widgetModel, visualizationInfo)
    {
      // This keeps an action when TContext is its SupportedType or derives from or implements it.
      // An action supporting IMediaFrameModel is kept when TContext is IMediaFrameModel. The list
      // is built once, so actions added to the locator later are not picked up.
      var printActions = printActionLocator.PrintActions
        .Where((pa) => pa.SupportedType.IsAssignableFrom(typeof(TContext)))
        .ToList();

      Items = new ObservableCollection<ContextMenuItem>(printActions.ConvertAll(ConvertPrintAction));
    }

    public ObservableCollection<ContextMenuItem> Items { get; }

    private bool CanExecute(IPrintAction action)
    {
      var widgetModel = Model as ICommandWidgetModel<TContext>;
      // Returns false when the model is not the expected command model type or its context is
      // null. Only otherwise does it ask the action.
      return !ReferenceEquals(widgetModel, null) && !ReferenceEquals(widgetModel.Context, null) && action.CanExecute(widgetModel.Context);
    }

    private void Execute(IPrintAction action)
    {
      var widgetModel = Model as ICommandWidgetModel<TContext>;

      // Does nothing under the same null conditions that make CanExecute false.
      if (!ReferenceEquals(widgetModel, null) && !ReferenceEquals(widgetModel.Context, null))
      {
        action.Execute(widgetModel.Context);
      }
    }

    /// <summary>
    /// Each action's display name, tooltip and icon go directly into the menu item, together with
    /// callbacks bound to this view model.
    /// </summary>
    private ContextMenuItem ConvertPrintAction(IPrintAction action)
    {
      return new ContextMenuItem(
        null,
        action.DisplayName,
        () => Execute(action),
        () => CanExecute(action),
        action.Tooltip,
        action.Icon);
    }
  }
}
