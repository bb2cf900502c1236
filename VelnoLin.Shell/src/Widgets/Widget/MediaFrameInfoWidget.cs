using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// The widget that shows the information of a media frame (its context, the current frame of
    /// the workspace). The frame is shown as it is at every collection, so a collect policy treats
    /// this widget as changed whenever it is collected.
    /// </summary>
    public class MediaFrameInfoWidget : WidgetModelBase<object>
    {
        public MediaFrameInfoWidget(WidgetCategoryModel category)
            : base(nameof(MediaFrameInfoWidget), category)
        {
        }
    }
}
