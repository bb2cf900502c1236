
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// The strategies for choosing the workspace media are opened in.
    /// </summary>
    public interface IMediaWorkspaceSelectionStrategies
    {
        IMediaWorkspaceSelectionStrategy OpenThenCatalog { get; }

        IMediaWorkspaceSelectionStrategy Catalog { get; }
    }
}
