using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the reference measurement on the current workspace's frames on and off.
    /// </summary>
    public class ToggleReferenceMeasurementCommandWidget : InteractionToggleCommandWidgetBase<ReferenceMeasurementInteraction>
    {
        public ToggleReferenceMeasurementCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_ReferenceMeasurement, category)
        {
        }
    }
}
