using System;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// This object contains all information belonging to a image item click interaction
    /// </summary>
    public class ImageItemInteractionEventArgs : EventArgs, IImageItemClickedEventArgs {
        /// <summary>
        /// Initializes a new ImageItemInteractionEventArgs instance
        /// </summary>
        public ImageItemInteractionEventArgs(ImagePresenterControl control, ITimelineItemViewModelBase viewModelBase, TimelineView.KeyModifiers keyKeyModifiers = TimelineView.KeyModifiers.None) {
            // The constructor copies its arguments as given, with no null checks, so each property
            // may be null.
            ImagePresenterControl = control;
            TimelineItemViewModel = viewModelBase;
            // When the caller passes no modifier this stays None, so handlers can test flags
            // without a null check.
            KeyKeyModifier = keyKeyModifiers;
        }

        /// <summary>
        /// This property contains the KeyKeyModifier which was released
        /// </summary>
        public TimelineView.KeyModifiers KeyKeyModifier { get; private set; }

        /// <summary>
        ///   This is the ImagePresenterControl which rises the event
        /// </summary>
        public ImagePresenterControl ImagePresenterControl { get; private set; }

        /// <summary>
        /// This Item contains the viewmodel of the image which fired the event.
        /// </summary>
        public ITimelineItemViewModelBase TimelineItemViewModel { get; private set; }

        /// <summary>
        /// This property will return a image viewmodel. If the image is in a series this will return the series image.
        /// </summary>
#if IMAGE_MODEL_ARGS // member of another version of IImageItemClickedEventArgs (ImageModel, ImageViewModelBase) that this version lacks
        ImageViewModelBase IImageItemClickedEventArgs.ImageModel =>
            TimelineItemViewModel is TimelineGroupItemViewModel
                ? (TimelineItemViewModel as TimelineGroupItemViewModel)?.SelectedImageViewModel
                : TimelineItemViewModel as TimelineImageItemViewModel;
#endif
    }
}
