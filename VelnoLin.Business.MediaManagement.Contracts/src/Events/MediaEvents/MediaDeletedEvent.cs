using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when media were deleted, purged or restored.
    /// </summary>
    public class MediaDeletedEvent : OwsCompositePresentationEvent<MediaDeletedArgument>
    {
    }
}
