using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// The workstation beside a timeline: it lists the timeline items chosen for work
    /// (<see cref="WorkstationItemViewModel"/>) and takes back media dragged out of it.
    /// </summary>
    public class WorkstationControl : ItemsControl
    {
        /// <summary>
        /// Called by the hosting view for drops on the timeline area. A drop of media ("ImageData") that lands
        /// on the workstation itself is taken here and ends without a move, so the dragged items stay chosen.
        /// </summary>
        public void HandleDrop(DragEventArgs eventArgs)
        {
            if (eventArgs == null || eventArgs.Handled || !IsVisible || !eventArgs.Data.GetDataPresent("ImageData"))
            {
                return;
            }

            var position = eventArgs.GetPosition(this);
            if (position.X < 0 || position.Y < 0 || position.X > ActualWidth || position.Y > ActualHeight)
            {
                return;
            }

            eventArgs.Effects = DragDropEffects.None;
            eventArgs.Handled = true;
        }
    }
}
