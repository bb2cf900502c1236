using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// Published when a workspace of the current media session is closed.
    /// </summary>
    public class MediaWorkspaceClosedEvent : OwsCompositePresentationEvent<MediaWorkspaceClosedEventArgs>
    {
    }
}
