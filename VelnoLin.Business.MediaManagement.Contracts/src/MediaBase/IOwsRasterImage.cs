using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A raster image: pixel data with its header.
    /// </summary>
    public interface IOwsRasterImage
    {
        RasterImageHeader Header { get; }

        byte[] PixelData { get; }

        IOwsRasterImage Rotate(double angle);
    }
}
