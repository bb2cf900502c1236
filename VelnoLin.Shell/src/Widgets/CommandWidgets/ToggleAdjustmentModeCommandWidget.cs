using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the brightness and contrast adjustment mode on the current workspace's frames on and off.
    /// </summary>
    public class ToggleAdjustmentModeCommandWidget : InteractionToggleCommandWidgetBase<BrightnessContrastAdjustmentInteraction>
    {
        public ToggleAdjustmentModeCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_BrightnessContrastAdjustment, category)
        {
        }
    }
}
