using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when an outsourced medium was brought back into the media storage.
    /// </summary>
    public class MediaInsourcedEvent : OwsCompositePresentationEvent<MediumEventArgument>
    {
    }
}
