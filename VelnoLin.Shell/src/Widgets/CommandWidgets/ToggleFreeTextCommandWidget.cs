using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Turns the placing of free text annotations on the current workspace's frames on and off.
    /// </summary>
    public class ToggleFreeTextCommandWidget : InteractionToggleCommandWidgetBase<FreeTextInteraction>
    {
        public ToggleFreeTextCommandWidget(WidgetCategoryModel category)
            : base(nameof(ToggleFreeTextCommandWidget), category)
        {
        }
    }
}
