using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>The view model of the media gallery.</summary>
    public interface IMediaGalleryViewModel : IMediaCatalogViewModelBase<IMediaGalleryModel>
    {
    }

    /// <summary>The media gallery view.</summary>
    public interface IMediaGallery : IView<IMediaGalleryViewModel>
    {
    }

    /// <summary>The view model of the session gallery.</summary>
    public interface ISessionGalleryViewModel : IViewModel<ISessionGalleryModel>
    {
        /// <summary>Restores the session given as parameter (a session summary) into the workspaces.</summary>
        IOwsUICommand RestoreSessionCommand { get; }
    }

    /// <summary>The session gallery view.</summary>
    public interface ISessionGallery : IView<ISessionGalleryViewModel>
    {
    }
}
