using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The navigation between the workspaces of the media session.
    /// </summary>
    public interface IMediaWorkspaceNavigationModel
    {
        /// <summary>
        /// Raised after the current session was saved.
        /// </summary>
        event Action CurrentSessionSaved;

        void TrySaveCurrentSession(bool askOnlyIfNotExists);
    }
}
