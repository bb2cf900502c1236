using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the angle measurement on the current workspace's frames on and off.
    /// </summary>
    public class ToggleAngleMeasurementCommandWidget : InteractionToggleCommandWidgetBase<AngleMeasurementInteraction>
    {
        public ToggleAngleMeasurementCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_AngleMeasurement, category)
        {
        }
    }
}
