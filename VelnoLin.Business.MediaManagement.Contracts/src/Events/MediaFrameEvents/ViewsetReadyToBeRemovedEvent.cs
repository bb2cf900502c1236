using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// Published when a viewset can be removed from its workspace.
    /// </summary>
    public class ViewsetReadyToBeRemovedEvent : OwsCompositePresentationEvent<ViewsetReadyToBeRemovedEventArgs>
    {
    }
}
