/*
 * Print preview widget that selects the fit-to-whole-page action; its other behaviour comes from
 * PrintPreviewWidgetBase.
 */
namespace Evvovik.Reporting
{
    using Evvovik.Reporting.Contracts;

    public class FitToWholePageWidget : PrintPreviewWidgetBase
    {
        public override PrintPreviewAction PrintPreviewAction
        {
            get { return PrintPreviewAction.FitToWholePage; }
        }
    }
}
