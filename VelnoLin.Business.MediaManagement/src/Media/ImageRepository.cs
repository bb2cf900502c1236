using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.MediaManagement.Media
{
    /// <summary>
    /// The pictures shown for media: preview files read from their paths, and the descriptors' icons that the
    /// descriptor manager stores. Each picture is read once, frozen (so any thread may show it) and kept; a
    /// descriptor's icon is read anew once it was dropped (after the icon changed).
    /// </summary>
    public class ImageRepository : IImageRepository, IImageRepoCacheController
    {
        private readonly Func<IMediaBaseDescriptorManager> _descriptorManager;
        /// <summary>
        /// Paths are compared without case, so the same file asked for with different case shares
        /// one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, BitmapImage> _previews = new ConcurrentDictionary<string, BitmapImage>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keys are the logical name plus "|big" or "|small", so the two sizes of one descriptor's
        /// icon are cached apart.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImageSource> _icons = new ConcurrentDictionary<string, ImageSource>(StringComparer.Ordinal);

        public ImageRepository(Func<IMediaBaseDescriptorManager> descriptorManager)
        {
            _descriptorManager = descriptorManager;
        }

        public BitmapImage GetPreviewImage(string previewImagePath, bool forceReload = false)
        {
            if (string.IsNullOrEmpty(previewImagePath))
                return null;
            // A forced reload skips the cache; if the new read fails, null is returned but the old
            // picture stays cached.
            if (!forceReload && _previews.TryGetValue(previewImagePath, out var cached))
                return cached;
            // A missing file gives null, not an exception, and nothing is cached, so the file is
            // checked again on the next call.
            if (!File.Exists(previewImagePath))
                return null;

            var image = Decode(File.ReadAllBytes(previewImagePath));
            // Failed decodes are not cached, so an unreadable file is read again on every call.
            if (image != null)
                _previews[previewImagePath] = image;
            return image;
        }

        public Task<ImageSource> GetPreviewImageAsync(string previewImagePath, bool forceReload, CancellationToken cancellationToken)
        {
            // The token only stops the task before it starts; a read already running completes.
            return Task.Run(() => (ImageSource)GetPreviewImage(previewImagePath, forceReload), cancellationToken);
        }

        public ImageSource TryGetDescriptorIcon(IMediaBaseDescriptorModel descriptor)
        {
            return TryGetIcon(descriptor, false);
        }

        public ImageSource TryGetBigDescriptorIcon(IMediaBaseDescriptorModel descriptor)
        {
            return TryGetIcon(descriptor, true);
        }

        public ImageSource TryGetBigDescriptorIcon(string descriptorLogicalName)
        {
            return string.IsNullOrEmpty(descriptorLogicalName) ? null : TryGetIcon(_descriptorManager().TryGetByLogicalName(descriptorLogicalName), true);
        }

        public void InvalidateDescriptorIcon(IMediaBaseDescriptorModel descriptor)
        {
            Invalidate(descriptor, false);
        }

        public void InvalidateBigDescriptorIcon(IMediaBaseDescriptorModel descriptor)
        {
            Invalidate(descriptor, true);
        }

        private void Invalidate(IMediaBaseDescriptorModel descriptor, bool big)
        {
            if (descriptor?.LogicalName != null)
                _icons.TryRemove(IconKey(descriptor, big), out _);
        }

        private static string IconKey(IMediaBaseDescriptorModel descriptor, bool big) => descriptor.LogicalName + (big ? "|big" : "|small");

        private ImageSource TryGetIcon(IMediaBaseDescriptorModel descriptor, bool big)
        {
            if (descriptor?.LogicalName == null)
                return null;

            var key = IconKey(descriptor, big);
            if (_icons.TryGetValue(key, out var cached))
                return cached;

            var icon = Decode(_descriptorManager().TryGetIconData(descriptor, big));
            if (icon != null)
                _icons[key] = icon;
            return icon;
        }

        private static BitmapImage Decode(byte[] data)
        {
            // Empty or missing data gives null, so a descriptor without icon data is asked again
            // on every call.
            if (data == null || data.Length == 0)
                return null;

            try
            {
                return new MemoryStream(data).ToBitmapImage();
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }
    }
}
