
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A raster image: pixel data with its header.
    /// </summary>
    public interface IOwsRasterImage
    {
        byte[] PixelData { get; }

        IOwsRasterImage Rotate(double angle);
    }
}
