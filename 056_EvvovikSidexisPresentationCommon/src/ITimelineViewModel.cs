using Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Interface ITimelineViewModel
    /// </summary>
    public interface ITimelineViewModel
    {
        /// <summary>
        /// Gets the timeline media view model.
        /// </summary>
        /// <value>The timeline media view model.</value>
        ITimelineMediaViewModel TimelineMediaViewModel { get; }

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        ITimelineViewModelBase Current { get; }
    }
}
