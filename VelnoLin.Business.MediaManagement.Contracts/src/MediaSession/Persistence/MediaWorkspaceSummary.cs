
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// The kind of one workspace stored in a media session.
    /// </summary>
    public sealed class MediaWorkspaceSummary
    {
        public MediaWorkspaceSummary(string workspaceType)
        {
            WorkspaceType = workspaceType;
        }

        public string WorkspaceType { get; }
    }
}
