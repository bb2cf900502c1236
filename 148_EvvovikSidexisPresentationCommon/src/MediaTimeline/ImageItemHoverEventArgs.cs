/*
 * Carries the timeline item view model for a hover event; the constructor sets it, and code
 * outside this class can only read it.
 */
using System;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class ImageItemHoverEventArgs : EventArgs
    {
        public ImageItemHoverEventArgs(ITimelineItemViewModelBase viewModel)
        {
            this.TimelineItemViewModel = viewModel;
        }

        public ITimelineItemViewModelBase TimelineItemViewModel
        {
            get;
            private set;
        }
    }
}
