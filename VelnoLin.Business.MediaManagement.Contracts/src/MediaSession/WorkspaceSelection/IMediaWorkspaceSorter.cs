namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Orders the workspaces of a media session.
    /// </summary>
    public interface IMediaWorkspaceSorter
    {
    }
}
