using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents
{
    /// <summary>
    /// The workspace that was closed.
    /// </summary>
    public sealed class MediaWorkspaceClosedEventArgs : EventArgs
    {
        public MediaWorkspaceClosedEventArgs(IMediaWorkspaceModel closedWorkspace)
        {
            // The workspace is kept as given and is not checked for null.
            ClosedWorkspace = closedWorkspace;
        }

        public IMediaWorkspaceModel ClosedWorkspace { get; }
    }
}
