/*
 * Print preview widget that selects the zoom-out action.
 */
using Evvovik.Reporting.Contracts;

namespace Evvovik.Reporting
{
    public class ZoomOutWidget : PrintPreviewWidgetBase
    {
        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ZoomOut;
    }
}
