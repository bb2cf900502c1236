using System;
using System.Collections.Concurrent;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// The icons the workspace modules register for their workspace types, shown in the session previews; a
    /// workspace type no module registered has none.
    /// </summary>
    public class MediaSessionIconRegistrar : IMediaSessionIconRegistrar
    {
        private readonly ConcurrentDictionary<string, Uri> _icons = new ConcurrentDictionary<string, Uri>(StringComparer.Ordinal);

        public void RegisterIconForWorkspaceType(string workspaceType, Uri icon)
        {
            if (workspaceType == null)
                throw new ArgumentNullException(nameof(workspaceType));
            _icons[workspaceType] = icon;
        }

        public Uri GetIconForWorkspaceTypeOrDefault(string workspaceType)
        {
            return workspaceType != null && _icons.TryGetValue(workspaceType, out var icon) ? icon : null;
        }
    }
}
