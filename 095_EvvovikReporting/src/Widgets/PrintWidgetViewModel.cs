/*
 * Builds one context-menu item per print action whose supported type accepts TContext. Each item's
 * command forwards to its action with the widget model's current context. While the model is not a
 * command widget model or has no context, the command reports that it cannot run, and running it
 * does nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Resources.Extensions;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace Evvovik.Reporting.Widgets
{
    /// <summary>
    /// ViewModel for the <see cref="PrintWidgetView"/> dialog.
    /// </summary>
    /// <typeparam name="TContext"></typeparam>
    public sealed class PrintWidgetViewModel<TContext> : CommandWidgetViewModel<TContext>
    {
        private readonly ObservableCollection<ContextMenuItem> _items;

        /// <summary>
        /// Constructor for the <see cref="PrintWidgetViewModel{TContext}"/>.
        /// </summary>
        /// <param name="printActionLocator">Provides the <see cref="IPrintAction"/>.</param>
        /// <param name="widgetModel">The <see cref="ICommandWidgetModel{TContext}"/>.</param>
        /// <param name="visualizationInfo">Contains visualization information.</param>
        public PrintWidgetViewModel(IPrintActionLocator printActionLocator, ICommandWidgetModel<TContext> widgetModel, CommandWidgetVisualizationInfo visualizationInfo)
            : base(widgetModel, visualizationInfo)
        {
            // An action whose SupportedType is TContext or one of its base types or interfaces is
            // kept, and one for a more derived type is dropped.
            List<IPrintAction> printActions = printActionLocator.PrintActions.Where(pa => pa.SupportedType.IsAssignableFrom(typeof(TContext))).ToList();
            _items = new ObservableCollection<ContextMenuItem>(printActions.ConvertAll(ConvertPrintAction));
        }

        /// <summary>
        /// The collection of items in the <see cref="PrintWidgetView"/>.
        /// </summary>
        public ObservableCollection<ContextMenuItem> Items => _items;

        private bool CanExecute(IPrintAction action)
        {
            // The context is read on each call rather than stored, so the answer follows the
            // model's current context.
            var commandWidgetModel = Model as ICommandWidgetModel<TContext>;
            if (commandWidgetModel?.Context != null)
            {
                return action.CanExecute(commandWidgetModel.Context);
            }
            else
            {
                // Without a context no item can run, so the view's single-item shortcut in OnClick
                // does nothing.
                return false;
            }
        }

        private void Execute(IPrintAction action)
        {
            var commandWidgetModel = Model as ICommandWidgetModel<TContext>;
            if (commandWidgetModel?.Context != null)
            {
                action.Execute(commandWidgetModel.Context);
            }
        }

        private ContextMenuItem ConvertPrintAction(IPrintAction action)
        {
            // The command parameter is ignored, and each lambda captures its own action, whose
            // name, tooltip and icon keys label the item.
            return new ContextMenuItem(null, parameter => Execute(action),
                parameter => CanExecute(action))
            {
                Text = action.DisplayName,
                Tooltip = action.Tooltip,
                IconResourceKey = action.Icon,
                IconBrushResourceKey = action.IconBrushResourceKey
            };
        }
    }
}
