using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// Published when the current frame of the current workspace changes.
    /// </summary>
    public class CurrentMediaFrameChangedEvent : OwsCompositePresentationEvent<CurrentMediaFrameChangedEventArgs>
    {
    }
}
