using System;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Encapsulates raw pixel data and describes the format of given data.
    /// 
    /// <para>The data is organized in rows.</para>
    /// <para>The zero index of each row is 0.0, 0.0 (left top corner).</para>
    /// 
    /// <para>The RasterImage class uses the nomendclature of the System.Windows.Media assembly.</para>
    /// </summary>
    public class RasterImage
    {
        /// <summary>
        /// The three delegates hold all position logic, so the behavior of the lookup methods
        /// depends entirely on what the creator passes.
        /// </summary>
        private readonly Func<double, double, bool> _isValidPosition;
        private readonly Func<double, double, int> _getPixelIndex;
        private readonly Func<double, double, Pixel> _getPixel;

        /// <summary>
        /// Initializes a new instance of the RasterImage class.
        /// </summary>
        /// <param name="isValidPosition">A function that determines whether the given x, y position are valid or not.</param>
        /// <param name="getPixelIndex">A function that determines the pixel index for the given x, y position</param>
        /// <param name="getPixel">A function that retrieves the color format and pixel data for the given x, y position</param>
        /// <param name="header">The raster image header.</param>
        /// <param name="pixelData">The pixel data. Must not be <see langword="null"/>.</param>
        /// <param name="pixelSizeX">The size of a single pixel in X direction in mm/pixel size unit</param>
        /// <param name="pixelSizeY">The size of a single pixel in Y direction in mm/pixel size unit</param>
        public RasterImage(Func<double, double, bool> isValidPosition, Func<double, double, int> getPixelIndex, Func<double, double, Pixel> getPixel, RasterImageHeader header, byte[] pixelData, double pixelSizeX, double pixelSizeY)
        {
            // No delegate is checked; a null one fails only when its method is called.
            _isValidPosition = isValidPosition;
            _getPixelIndex = getPixelIndex;
            _getPixel = getPixel;

            Header = header;
            // The data is stored without a null check and without checking its length against
            // Header.Stride times PixelHeight, e.g. 2048 by 1024 needs 2,097,152 bytes.
            PixelData = pixelData;
            PixelSizeX = pixelSizeX;
            PixelSizeY = pixelSizeY;
        }

        #region Properties

        /// <summary>
        /// Gets the header.
        /// </summary>
        public RasterImageHeader Header { get; private set; }

        /// <summary>
        /// Gets the pixel data.
        /// </summary>
        /// <value>
        /// The pixel data.
        /// </value>
        public byte[] PixelData { get; private set; }

        /// <summary>
        /// Size of a pixel in x direction (in mm/pixel size unit).
        /// </summary>
        public double PixelSizeX { get; private set; }

        /// <summary>
        /// Size of a pixel in y direction (in mm/pixel size unit).
        /// </summary>
        public double PixelSizeY { get; private set; }

        #endregion

        /// <summary>
        /// Determines whether the specified position is valid.
        /// </summary>
        /// <param name="x">The horizontal position.</param>
        /// <param name="y">The vertical position.</param>
        /// <returns>A value indicating whether the position is valid.</returns>
        public bool IsValidPosition(double x, double y)
        {
            // Positions are doubles, so how fractional coordinates are rounded is decided by the
            // supplied delegate.
            return _isValidPosition(x, y);
        }

        /// <summary>
        /// Returns the pixel index at the given position.
        /// </summary>
        /// <param name="x">The horizontal position.</param>
        /// <param name="y">The vertical position.</param>
        /// <returns>The pixel index.</returns>
        public int GetPixelIndex(double x, double y)
        {
            return _getPixelIndex(x, y);
        }

        /// <summary>
        /// Returns the pixel color format at the given position.
        /// </summary>
        /// <param name="x">The horizontal position.</param>
        /// <param name="y">The vertical position.</param>
        /// <returns>The pixel color format.</returns>
        public Pixel GetPixel(double x, double y)
        {
            // Calling this for an invalid position passes it straight to the delegate; check
            // IsValidPosition first.
            return _getPixel(x, y);
        }
    }
}
