using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// Published by a workspace when the set of frames it shows as selected changes.
    /// </summary>
    public class SelectedMediaFramesChangedEvent : OwsCompositePresentationEvent<OwsValueEventArgs<IMediaWorkspaceModel>>
    {
    }
}
