using System.Windows;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Positions shared by the media layout templates.
    /// </summary>
    internal static class MediaTemplateHelper
    {
        /// <summary>
        /// The slot of the item at the given position in a row of itemCount equally wide slots
        /// that share the row's width; the slot has the row's height and its X is relative to the
        /// row's left edge (Y is 0).
        /// </summary>
        internal static Rect GetItemPosition(double height, double width, int itemCount, int position)
        {
            if (itemCount <= 0)
            {
                return new Rect(0, 0, width, height);
            }

            var slotWidth = width / itemCount;
            return new Rect(position * slotWidth, 0, slotWidth, height);
        }
    }
}
