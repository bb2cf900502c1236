using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// Published when the current workspace of the current media session changes.
    /// </summary>
    public class CurrentMediaWorkspaceChangedEvent : OwsCompositePresentationEvent<CurrentMediaWorkspaceChangedEventArgs>
    {
    }
}
