
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Chooses the workspace media are opened in.
    /// </summary>
    public interface IMediaWorkspaceSelectionStrategy
    {
    }
}
