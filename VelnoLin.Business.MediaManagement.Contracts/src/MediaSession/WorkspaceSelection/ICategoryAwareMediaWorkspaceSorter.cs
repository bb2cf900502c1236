
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Adds no members to IMediaWorkspaceSorter; it differs from it only as a type.
    /// </summary>
    public interface ICategoryAwareMediaWorkspaceSorter : IMediaWorkspaceSorter
    {
    }
}
