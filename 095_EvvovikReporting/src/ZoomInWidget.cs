/*
 * Print preview widget that selects the zoom-in action.
 */
using Evvovik.Reporting.Contracts;

namespace Evvovik.Reporting
{
    public class ZoomInWidget : PrintPreviewWidgetBase
    {
        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ZoomIn;
    }
}
