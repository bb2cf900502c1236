using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the clipping of the current workspace's 3D views on and off.
    /// </summary>
    public class ToggleClipping3DCommandWidget : InteractionToggleCommandWidgetBase<Clipping3DInteraction>
    {
        public ToggleClipping3DCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_Clipping3D, category)
        {
        }
    }
}
