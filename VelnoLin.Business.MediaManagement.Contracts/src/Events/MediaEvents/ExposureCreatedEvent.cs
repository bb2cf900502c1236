using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when an exposure created new acquired media for a patient.
    /// </summary>
    public class ExposureCreatedEvent : OwsCompositePresentationEvent<ExposureCreatedInfo>
    {
    }
}
