using System.Windows.Media;

namespace Evvovik.Api.Common.V2.Acquisition
{
    /// <summary>
    /// Represents a DICOM image header.
    /// </summary>
    public class ImageHeader
    {
        /// <summary>
        /// Initializes a new <see cref="ImageHeader"/> instance.
        /// </summary>
        /// <param name="pixelWidth">The pixel width.</param>
        /// <param name="pixelHeight">The pixel height.</param>
        /// <param name="pixelFormat">The pixel format.</param>
        /// <param name="stride">The stride.</param>
        public ImageHeader(
            int pixelWidth,
            int pixelHeight,
            PixelFormat pixelFormat,
            int? stride = null)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            PixelFormat = pixelFormat;
            // When no stride is passed, it is the bytes needed to hold one row, rounded up to a
            // whole byte. For example, a width of 5 at 12 bits per pixel gives (60 + 7) / 8 = 8.
            // This multiplication can overflow int for very wide images.
            Stride = stride ?? (pixelWidth * pixelFormat.BitsPerPixel + 7) / 8;
        }

        /// <summary>
        /// The pixel width.
        /// </summary>
        public int PixelWidth { get; private set; }

        /// <summary>
        /// The pixel height.
        /// </summary>
        public int PixelHeight { get; private set; }

        /// <summary>
        /// The pixel format.
        /// </summary>
        public PixelFormat PixelFormat { get; private set; }
        
        /// <summary>
        /// The stride of the image.
        /// </summary>
        public int Stride { get; private set; }
    }
}
