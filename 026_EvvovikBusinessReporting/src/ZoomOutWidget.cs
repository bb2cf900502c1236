/*
 * Print preview command that sends the ZoomOut action to the interaction context, with
 * availability decided by the base class's CanInteract check.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class ZoomOutWidget : PrintPreviewWidgetBase
    {
        public ZoomOutWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_ZoomOut, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ZoomOut;
    }
}
