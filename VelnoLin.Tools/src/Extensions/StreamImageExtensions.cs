using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Decodes encoded image data (PNG, JPEG, BMP, ...) held in a stream.
    /// </summary>
    public static class StreamImageExtensions
    {
        /// <summary>
        /// The image the stream holds, read from its start and fully loaded, so the stream may be
        /// closed afterwards; frozen, so any thread can use it.
        /// </summary>
        public static BitmapImage ToBitmapImage(this Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (stream.CanSeek)
            {
                stream.Position = 0;
            }

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
