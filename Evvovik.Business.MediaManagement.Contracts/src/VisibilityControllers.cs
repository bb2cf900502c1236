namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Shows the media gallery in the workspaces that can take media, and registers its open command.
    /// </summary>
    public interface IMediaGalleryVisibilityController
    {
    }

    /// <summary>
    /// Shows the session gallery while a patient is open.
    /// </summary>
    public interface ISessionGalleryVisibilityController
    {
    }
}
