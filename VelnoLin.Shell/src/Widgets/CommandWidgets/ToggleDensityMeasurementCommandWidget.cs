using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the density measurement on the current workspace's frames on and off.
    /// </summary>
    public class ToggleDensityMeasurementCommandWidget : InteractionToggleCommandWidgetBase<DensityMeasurementInteraction>
    {
        public ToggleDensityMeasurementCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_DensityMeasurement, category)
        {
        }
    }
}
