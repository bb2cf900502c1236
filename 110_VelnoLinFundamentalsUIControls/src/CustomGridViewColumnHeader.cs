/*
 * Keeps a grid view column header from staying narrower than its MinWidth while its gripper is
 * dragged. A static constructor registers a class handler for thumb drag-delta events, including
 * ones already marked handled, and hands each one to the sending header. The header ignores drags
 * that don't come from its PART_HeaderGripper, then raises its bound column's width, or its own
 * Width when unbound, to MinWidth.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class CustomGridViewColumnHeader : GridViewColumnHeader
    {
        /// <summary>
        /// Static, so every header instance shares one value.
        /// </summary>
        static string _columnHeaderAutomationID = "UnspecificColumHeaderAutomationID";

        static CustomGridViewColumnHeader() 
        {
            // Register the OnDragDelta event handler
            EventManager.RegisterClassHandler(typeof(CustomGridViewColumnHeader), 
            Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnDragDelta), true);
        }

        /// <summary>
        /// Gets or sets the ColumnHeaderAutomationID.
        /// </summary>
        public static string ColumnHeaderAutomationID
        {
            get => _columnHeaderAutomationID;
            set => _columnHeaderAutomationID = value;
        }

        static void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var owner = sender as CustomGridViewColumnHeader;
            // The as-cast yields null for other senders, so those events are ignored.
            owner?.OnColumnResize(sender, e);
        }

        void OnColumnResize(object sender, DragDeltaEventArgs e)
        {
            var thumb = GetTemplateChild("PART_HeaderGripper") as Thumb;
            if (e.OriginalSource != thumb)
                return;

            double targetWidth = Column != null ? Column.Width : Width;
            // For example, a width of 20 with MinWidth 40 becomes 40, while widths already above
            // MinWidth stay unchanged.
            targetWidth = System.Math.Max(targetWidth, MinWidth);

            // Returns for a bound header so the header's own Width is left alone.
            if (Column != null)
            {
                if (Column.Width != targetWidth)
                    Column.Width = targetWidth;
                return;
            }

            if (Width == targetWidth)
                return;

            Width = targetWidth;
        }
    }
}
