using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// Published when a frame's medium was rotated.
    /// </summary>
    public class MediaFrameRotatedEvent : OwsCompositePresentationEvent<MediaFrameChangedEventArgs>
    {
    }
}
