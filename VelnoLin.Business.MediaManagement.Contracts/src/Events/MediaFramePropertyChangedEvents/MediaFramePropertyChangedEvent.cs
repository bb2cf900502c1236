using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFramePropertyChangedEvents
{
    /// <summary>
    /// Published when a property of a frame of the current session changed.
    /// </summary>
    public class MediaFramePropertyChangedEvent : OwsCompositePresentationEvent<MediaFramePropertyChangedEventEventArgs>
    {
    }
}
