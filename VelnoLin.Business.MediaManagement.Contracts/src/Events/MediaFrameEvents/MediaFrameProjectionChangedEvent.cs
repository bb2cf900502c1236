using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// Published when a frame was replaced by a frame with another projection.
    /// </summary>
    public class MediaFrameProjectionChangedEvent : OwsCompositePresentationEvent<CurrentMediaFrameChangedEventArgs>
    {
    }
}
