
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The workspace view used inside the media management: a workspace that is its own prototype and takes part in session backups.
    /// </summary>
    public interface IMediaWorkspaceModelInternal : IMediaWorkspaceModel, IMediaWorkspacePrototype, ISessionPersistenceAware
    {
    }
}
