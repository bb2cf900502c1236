using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when an acquisition finished and its media were stored.
    /// </summary>
    public class AcquisitionCompletedEvent : OwsCompositePresentationEvent<MediaAcquisitionInfo>
    {
    }
}
