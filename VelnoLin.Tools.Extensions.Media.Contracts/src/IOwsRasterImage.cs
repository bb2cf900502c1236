namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// A raster image: pixel data laid out as its header describes.
    /// </summary>
    public interface IOwsRasterImage
    {
        RasterImageHeader Header { get; }

        byte[] PixelData { get; }

        /// <summary>Physical pixel width in mm, when known.</summary>
        double? PixelSizeX { get; }

        /// <summary>Physical pixel height in mm, when known.</summary>
        double? PixelSizeY { get; }

        bool IsValidPosition(int x, int y);

        /// <summary>The index in PixelData of the first byte of the pixel at (x, y).</summary>
        int GetPixelIndex(int x, int y);

        /// <summary>
        /// A copy of the bytes of the pixel at the position, with the image's pixel format.
        /// </summary>
        OwsPixel GetPixel(int x, int y);

        /// <summary>The image turned clockwise by angle degrees.</summary>
        IOwsRasterImage Rotate(double angle);
    }
}
