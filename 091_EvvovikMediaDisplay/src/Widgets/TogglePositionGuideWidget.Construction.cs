using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.MediaDisplay.Widgets
{
    public partial class TogglePositionGuideWidget
    {
        /// <summary>
        /// The id comes from the shared constants, not from the class name, so a rename keeps it.
        /// </summary>
        public TogglePositionGuideWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.TogglePositionGuide, category)
        {
        }
    }
}
