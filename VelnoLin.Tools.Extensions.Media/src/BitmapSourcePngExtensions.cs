using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Encodes bitmaps as PNG, e.g. for icons and previews that are stored as bytes.
    /// </summary>
    public static class BitmapSourcePngExtensions
    {
        /// <summary>
        /// The bitmap encoded as PNG, in a new stream positioned at its start.
        /// </summary>
        public static MemoryStream ToPngStream(this BitmapSource bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return stream;
        }
    }
}
