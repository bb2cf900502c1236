using System.Windows.Input;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class ImagePresenterControl
    {
        /// <summary>
        /// Asks the views around the timeline to show a medium in a given view (e.g. the zoom);
        /// the parameter is the pair of view name and medium.
        /// </summary>
        public static readonly RoutedUICommand ShowInCommand = new RoutedUICommand("Show in", nameof(ShowInCommand), typeof(ImagePresenterControl));

        /// <summary>
        /// The medium of the item shown: its media summary container for a media item, null for
        /// other items (sessions).
        /// </summary>
        public object MediaObject => (Data as TimelineMediaItemViewModel)?.MediaSummaryContainer;
    }
}
