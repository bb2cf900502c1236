using System;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// One entry of a timeline's workstation items: wraps the shared <see cref="ITimelineItemViewModelBase"/>
    /// so every timeline can hold its own entry for the same item.
    /// </summary>
    public class WorkstationItemViewModel : IWorkstationItemViewModel
    {
        public WorkstationItemViewModel(ITimelineItemViewModelBase data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <inheritdoc />
        public ITimelineItemViewModelBase Data { get; }

        /// <summary>
        /// Deselects the item in its coverflow, which removes it from the workstation.
        /// </summary>
        public void DeselectCoverflowItem()
        {
            Data.IsSelected = false;
        }
    }
}
