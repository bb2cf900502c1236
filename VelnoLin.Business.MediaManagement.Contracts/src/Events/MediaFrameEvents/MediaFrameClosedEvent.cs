using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// Published when a frame is closed.
    /// </summary>
    public class MediaFrameClosedEvent : OwsCompositePresentationEvent<MediaFrameClosedEventArgs>
    {
    }
}
