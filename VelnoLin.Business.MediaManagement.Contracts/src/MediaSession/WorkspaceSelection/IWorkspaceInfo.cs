using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// A workspace offered as target for opening media.
    /// </summary>
    public interface IWorkspaceInfo
    {
        IMediaWorkspacePrototype TargetWorkspace { get; }
    }
}
