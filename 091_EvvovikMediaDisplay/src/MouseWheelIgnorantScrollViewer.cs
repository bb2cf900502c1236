using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.MediaDisplay
{
    /// <summary>
    /// ScrollViewerControl to show large images
    /// 'Ignorant' mode listens for mouse wheels (PreviewMouseWheels) but does NOT call the ScrollViewer controls' 'native'
    /// scrolling function so that the ScrollViewer does not scroll upon mouse wheel movement.
    /// </summary>
    public class MouseWheelIgnorantScrollViewer : ScrollViewer
    {
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Not calling base.OnMouseWheel stops the wheel from scrolling, and because Handled stays
        /// unset the event still bubbles to parent elements.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
        }
    }
}
