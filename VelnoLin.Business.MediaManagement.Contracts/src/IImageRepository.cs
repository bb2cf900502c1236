using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Loads (and caches) the pictures shown for media: preview images of media and sessions and
    /// the icons of media descriptors. Every method returns <c>null</c> when no picture is found.
    /// </summary>
    public interface IImageRepository
    {
        /// <summary>
        /// Gets the preview image stored at <paramref name="previewImagePath"/>.
        /// </summary>
        /// <param name="previewImagePath">Path of the preview file; null or empty gives null.</param>
        /// <param name="forceReload"><c>true</c> to read the file again instead of using a cached copy.</param>
        BitmapImage GetPreviewImage(string previewImagePath, bool forceReload = false);

        /// <summary>
        /// Asynchronous form of <see cref="GetPreviewImage"/>.
        /// </summary>
        Task<ImageSource> GetPreviewImageAsync(string previewImagePath, bool forceReload, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the (small) icon of a media descriptor.
        /// </summary>
        ImageSource TryGetDescriptorIcon(IMediaBaseDescriptorModel descriptor);

        /// <summary>
        /// Gets the big icon of a media descriptor.
        /// </summary>
        ImageSource TryGetBigDescriptorIcon(IMediaBaseDescriptorModel descriptor);

        /// <summary>
        /// Gets the big icon of the media descriptor with the given logical name.
        /// </summary>
        ImageSource TryGetBigDescriptorIcon(string descriptorLogicalName);
    }
}
