using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when media were created for a patient.
    /// </summary>
    public class MediaAddedEvent : OwsCompositePresentationEvent<MediaEventArgument>
    {
    }
}
