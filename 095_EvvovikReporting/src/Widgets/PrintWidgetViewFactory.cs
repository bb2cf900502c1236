using System;
using VelnoLin.Resources.Extensions;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Reporting.Widgets
{
    /// <summary>
    /// This class can instantiate <see cref="PrintWidgetView"/> objects which
    /// can be added to a <see cref="VelnoLin.Business.Model.Contracts.IWidgetBook{TModel}">widget book</see> for the concrete <typeparamref name="TWidget"/>
    /// type.
    /// </summary>
    /// <typeparam name="TWidget">The type of widget for which the <see cref="PrintWidgetView"/> should be created.</typeparam>
    public sealed partial class PrintWidgetViewFactory<TWidget> : IWidgetViewFactory
    {
        private readonly IPrintActionLocator _printActionLocator;
        private readonly IWorkflowManager _workflowManager;

        private CommandWidgetVisualizationInfo _visualizationInfo;

        /// <summary>
        /// The type to create widget view.
        /// </summary>
        public Type WidgetCreationType => typeof(TWidget);

        /// <summary>
        /// Creates the specified <paramref name="widgetModel"/>.
        /// </summary>
        /// <typeparam name="TContext"></typeparam>
        /// <param name="widgetModel">The widget model.</param>
        /// <returns></returns>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The widget model's runtime type name, e.g. "A.B.PrintModel", gives the display name
            // "PrintModel".
            var typeName = widgetModel.GetType().ToString();
            // With no dot, LastIndexOf returns -1 and the whole name is kept.
            _visualizationInfo.Name = typeName.Substring(typeName.LastIndexOf('.') + 1);
            // The same visualization info is reused for every view created, so its Name reflects
            // the last model handled.
            return new PrintWidgetView(_workflowManager) { ViewModel = new PrintWidgetViewModel<TContext>(_printActionLocator, widgetModel as ICommandWidgetModel<TContext>, _visualizationInfo) };
        }
    }
}
