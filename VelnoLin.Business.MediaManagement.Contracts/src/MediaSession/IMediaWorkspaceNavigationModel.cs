
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The navigation between the workspaces of the media session.
    /// </summary>
    public interface IMediaWorkspaceNavigationModel
    {
        void TrySaveCurrentSession(bool askOnlyIfNotExists);
    }
}
