/*
 * Print preview widget that selects the show-actual-size action.
 */
using Evvovik.Reporting.Contracts;

namespace Evvovik.Reporting
{
    public class ShowActualSizeWidget : PrintPreviewWidgetBase
    {
        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ShowActualSize;
    }
}
