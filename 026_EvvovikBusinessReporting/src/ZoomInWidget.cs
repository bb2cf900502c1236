/*
 * Print preview command that sends the ZoomIn action to the interaction context, with availability
 * decided by the base class's CanInteract check.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class ZoomInWidget : PrintPreviewWidgetBase
    {
        public ZoomInWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_ZoomIn, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ZoomIn;
    }
}
