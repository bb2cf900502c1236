using System.Windows.Media;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Encapsulates the header of a <see cref="RasterImage" />.
    /// </summary>
    public class RasterImageHeader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RasterImageHeader" /> class.
        /// </summary>
        /// <param name="pixelWidth">Width of the pixel.</param>
        /// <param name="pixelHeight">Height of the pixel.</param>
        /// <param name="format">The format.</param>
        /// <param name="stride">The stride.</param>
        /// <param name="physicalPixelSizeX">Physical size of a pixel in x direction in mm.</param>
        /// <param name="physicalPixelSizeY">Physical size of a pixel in y direction in mm.</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, int stride, double? physicalPixelSizeX, double? physicalPixelSizeY)
        {
            // Values are not checked against each other, so Stride may be smaller than PixelWidth
            // times the bytes per pixel of Format.
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Format = format;
            Stride = stride;
            // Null physical sizes mean the size in mm is unknown; RasterImage holds its own
            // non-null pixel sizes apart from these.
            PhysicalPixelSizeX = physicalPixelSizeX;
            PhysicalPixelSizeY = physicalPixelSizeY;
        }

        /// <summary>
        /// Gets the width of the pixel.
        /// </summary>
        /// <value>
        /// The width of the pixel.
        /// </value>
        public int PixelWidth { get; private set; }

        /// <summary>
        /// Gets the height of the pixel.
        /// </summary>
        /// <value>
        /// The height of the pixel.
        /// </value>
        public int PixelHeight { get; private set; }

        /// <summary>
        /// The format.
        /// </summary>
        public PixelFormat Format { get; private set; }

        /// <summary>
        /// The stride.
        /// </summary>
        public int Stride { get; private set; }

        /// <summary>
        /// Physical size of the pixel in x direction in mm
        /// </summary>
        public double? PhysicalPixelSizeX { get; private set; }

        /// <summary>
        /// Physical size of the pixel in y direction in mm
        /// </summary>
        public double? PhysicalPixelSizeY { get; private set; }
    }
}
