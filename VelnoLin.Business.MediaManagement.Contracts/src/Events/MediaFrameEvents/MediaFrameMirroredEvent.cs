using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// Published when a frame's medium was mirrored.
    /// </summary>
    public class MediaFrameMirroredEvent : OwsCompositePresentationEvent<MediaFrameChangedEventArgs>
    {
    }
}
