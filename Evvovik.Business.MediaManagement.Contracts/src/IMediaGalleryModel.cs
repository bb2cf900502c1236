namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// The media gallery docked beside the workspaces.
    /// </summary>
    public interface IMediaGalleryModel : IMediaCatalogModelBase
    {
        /// <summary>Whether the keyboard focus is inside the gallery view.</summary>
        bool IsFocusWithin { get; set; }
    }
}
