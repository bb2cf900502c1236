using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Knows the workspace prototypes the media can be opened in.
    /// </summary>
    public interface IMediaWorkspaceManager
    {
        IEnumerable<IMediaWorkspacePrototype> MediaWorkspaceCatalog { get; }

        void RegisterPrototype(IMediaWorkspacePrototype prototype);
    }
}
