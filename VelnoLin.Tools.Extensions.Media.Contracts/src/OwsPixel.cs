using System.Windows.Media;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// One pixel of a raster image: its bytes and the image's pixel format.
    /// </summary>
    public sealed class OwsPixel
    {
        public OwsPixel(PixelFormat colorFormat, byte[] pixelData)
        {
            ColorFormat = colorFormat;
            PixelData = pixelData;
        }

        public PixelFormat ColorFormat { get; }

        public byte[] PixelData { get; }
    }
}
