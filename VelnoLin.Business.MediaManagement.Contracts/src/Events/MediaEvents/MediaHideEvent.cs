using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when media were hidden or shown again.
    /// </summary>
    public class MediaHideEvent : OwsCompositePresentationEvent<MediaEventArgument>
    {
    }
}
