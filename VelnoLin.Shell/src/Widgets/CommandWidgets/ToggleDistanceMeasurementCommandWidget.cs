using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the distance measurement on the current workspace's frames on and off.
    /// </summary>
    public class ToggleDistanceMeasurementCommandWidget : InteractionToggleCommandWidgetBase<DistanceMeasurementInteraction>
    {
        public ToggleDistanceMeasurementCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_DistanceMeasurement, category)
        {
        }
    }
}
