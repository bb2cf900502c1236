using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the free line drawing on the current workspace's frames on and off.
    /// </summary>
    public class ToggleFreeLineDrawingCommandWidget : InteractionToggleCommandWidgetBase<FreeLineDrawingInteraction>
    {
        public ToggleFreeLineDrawingCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.MediaFrameInteraction_FreeLineDrawing, category)
        {
        }
    }
}
