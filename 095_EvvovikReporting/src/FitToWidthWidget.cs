/*
 * Print preview widget that selects the fit-to-width action; its other behaviour comes from
 * PrintPreviewWidgetBase.
 */
namespace Evvovik.Reporting
{
    using Evvovik.Reporting.Contracts;

    public class FitToWidthWidget : PrintPreviewWidgetBase
    {
        public override PrintPreviewAction PrintPreviewAction
        {
            get { return PrintPreviewAction.FitToWidth; }
        }
    }
}
