/*
 * Controls toolbar visibility for the print-preview view by handing the print-preview context
 * category, toolbar model, event aggregator and layout manager to the shared base controller,
 * adding no behaviour of its own.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common;
using VelnoLin.Tools.Context;

namespace Evvovik.Business.Reporting.Toolbar
{
    public class PrintMediaToolbarVisibilityController : ToolbarVisibilityController<IPrintMediaView, IToolbarView>
    {
        public PrintMediaToolbarVisibilityController(IToolbarModel toolbarModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager) : base(ContextCategory.PrintPreview, toolbarModel, eventAggregator, layoutManager)
        {
        }
    }
}
