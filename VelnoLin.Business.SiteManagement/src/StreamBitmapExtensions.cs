using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.SiteManagement
{
    /// <summary>
    /// Decodes an image (the site logo) held in a stream that the caller keeps using.
    /// </summary>
    public static class StreamBitmapExtensions
    {
        /// <summary>
        /// The image read from the stream's current position, fully loaded and frozen; the stream
        /// stays open, so it can be read again (for example to save the logo).
        /// </summary>
        public static BitmapImage LoadBitmapImageWithoutClosingStream(this Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // The decoder gets a copy, so neither decoding nor a later dispose of the image touches
            // the caller's stream; a seekable stream is put back where it was.
            var start = stream.CanSeek ? stream.Position : 0;
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            if (stream.CanSeek)
            {
                stream.Position = start;
            }

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = buffer;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
