using System.Windows.Media;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Represents the content of a pixel.
    /// </summary>
    public class Pixel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pixel"/> class.
        /// </summary>
        /// <param name="colorFormat">The color format of the pixel.</param>
        /// <param name="pixelData">The pixel data of the pixel.</param>
        public Pixel(PixelFormat colorFormat, byte[] pixelData)
        {
            // The byte array is kept by reference, so later writes by the caller show through
            // PixelData.
            ColorFormat = colorFormat;
            PixelData = pixelData;
        }

        /// <summary>
        /// Gets the color format.
        /// </summary>
        /// <value>
        /// The color format.
        /// </value>
        public PixelFormat ColorFormat { get; private set; }

        /// <summary>
        /// Gets the pixel data.
        /// </summary>
        /// <value>
        /// The pixel data.
        /// </value>
        public byte[] PixelData { get; private set; }
    }
}
