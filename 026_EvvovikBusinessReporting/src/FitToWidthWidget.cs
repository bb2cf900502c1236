using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    /// <summary>
    /// Scales the preview so the page width fills it.
    /// </summary>
    public class FitToWidthWidget : PrintPreviewWidgetBase
    {
        public FitToWidthWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_FitToWidth, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ZoomToMaximumPageView;
    }
}
