/*
 * Event data exposing only the timeline item view model a click refers to.
 */
namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    public interface IImageItemClickedEventArgs
    {
        ITimelineItemViewModelBase TimelineItemViewModel { get; }
    }
}
