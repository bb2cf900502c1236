namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Used as an indirection to the <see cref="ITimelineItemViewModelBase"/>.
    /// Having all timelines display a dynamic number of <see cref="ITimelineItemViewModelBase"/>s requires a <see cref="System.Collections.ObjectModel.ObservableCollection{T}"/> per timeline.
    /// Since the <see cref="ITimelineItemViewModelBase"/> is also shared with the media workspace, there needs to be multiple occurences of the <see cref="ITimelineItemViewModelBase"/>, hence this indirection.
    /// </summary>
    public interface IWorkstationItemViewModel
    {
        /// <summary>
        /// Gets the <see cref="ITimelineItemViewModelBase"/>.
        /// </summary>
        ITimelineItemViewModelBase Data { get; }
    }
}
