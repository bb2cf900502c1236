/*
 * Print preview command that sends the ShowActualSize action through the interaction context,
 * identified by the PrintPreview_ShowActualSize widget id.
 */
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class ShowActualSizeWidget : PrintPreviewWidgetBase
    {
        public ShowActualSizeWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_ShowActualSize, category)
        {
        }

        public override PrintPreviewAction PrintPreviewAction => PrintPreviewAction.ShowActualSize;
    }
}
