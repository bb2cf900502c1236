using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when a medium was changed (its data or its summary).
    /// </summary>
    public class MediaChangedEvent : OwsCompositePresentationEvent<MediumEventArgument>
    {
    }
}
