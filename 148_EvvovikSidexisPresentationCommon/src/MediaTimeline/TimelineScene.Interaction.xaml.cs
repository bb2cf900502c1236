using System;
using System.Windows;
using System.Windows.Input;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene
    {
        /// <summary>
        /// Where the mouse was on the image when the button went down; a drag starts once the
        /// mouse has moved far enough from it.
        /// </summary>
        private Point _mousePositionWhenClickedOnImage;

        /// <summary>
        /// Ends the keyboard activation of an item: it is no longer shown previewed.
        /// </summary>
        private void DeactivateItem(ITimelineItemViewModelBase item)
        {
            if (item != null)
            {
                item.IsPreviewed = false;
            }
        }

        private static void UnselectAllElements(TimelineContainer container)
        {
            container?.DeselectAllItems();
        }

        /// <summary>
        /// Executes <paramref name="command"/> on this scene for showing <paramref name="media"/> in
        /// the view named <paramref name="viewName"/> (e.g. "Zoom"); the parameter is the pair of
        /// both. Nothing happens while the command cannot execute here.
        /// </summary>
        private void RaiseCustomEvent(RoutedCommand command, string viewName, object media)
        {
            var parameter = Tuple.Create(viewName, media);
            if (command != null && command.CanExecute(parameter, this))
            {
                command.Execute(parameter, this);
            }
        }
    }
}
