using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    /// <summary>
    /// Fits one whole page into the preview.
    /// </summary>
    public class FitToWholePageWidget : PrintPreviewWidgetBase
    {
        /// <summary>
        /// Registered under the PrintPreview_FitToWholePage widget id in the given category.
        /// </summary>
        public FitToWholePageWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_FitToWholePage, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ZoomToPageWidth;
    }
}
