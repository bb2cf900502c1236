/*
 * Scroll viewer that overrides both mouse-wheel handlers with empty bodies and never calls the
 * base handlers, so wheel input does not scroll its content.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.MediaDisplay
{
    public class MouseWheelIgnorantScrollViewer : ScrollViewer
    {
        /// <summary>
        /// OnPreviewMouseWheel
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// OnMouseWheel
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
        }
    }
}
