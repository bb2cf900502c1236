using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when media were moved from one patient to another.
    /// </summary>
    public class MediaMovedEvent : OwsCompositePresentationEvent<MediaMovedArgument>
    {
    }
}
