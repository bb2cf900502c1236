using System;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Loads images fully into memory and freezes them, so they can be used from any thread and
    /// hold no open stream or file.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The image at <paramref name="uri"/> (file or pack URI).
        /// </summary>
        public static BitmapImage LoadFromUri(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = uri;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The image held in <paramref name="stream"/> from its current position, which may be a
        /// slow or non-seekable (remote) stream: it is first copied into memory, stopping with an
        /// <see cref="OperationCanceledException"/> when <paramref name="cancellationToken"/> is
        /// canceled.
        /// </summary>
        public static BitmapImage LoadFromRemoteStream(Stream stream, CancellationToken cancellationToken)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var buffer = new MemoryStream();
            var chunk = new byte[81920];
            int read;
            while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                buffer.Write(chunk, 0, read);
            }

            cancellationToken.ThrowIfCancellationRequested();
            return buffer.ToBitmapImage();
        }
    }
}
