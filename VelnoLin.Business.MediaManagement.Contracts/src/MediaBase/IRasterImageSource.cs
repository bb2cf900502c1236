using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A source of the pixels of a raster image medium.
    /// </summary>
    public interface IRasterImageSource
    {
        IOwsRasterImage RasterImage { get; }
    }
}
