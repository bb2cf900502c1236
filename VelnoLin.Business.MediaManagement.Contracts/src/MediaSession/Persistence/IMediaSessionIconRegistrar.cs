using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// Knows the icon shown for each workspace type in session previews.
    /// </summary>
    public interface IMediaSessionIconRegistrar
    {
        void RegisterIconForWorkspaceType(string workspaceType, Uri icon);

        Uri GetIconForWorkspaceTypeOrDefault(string workspaceType);
    }
}
