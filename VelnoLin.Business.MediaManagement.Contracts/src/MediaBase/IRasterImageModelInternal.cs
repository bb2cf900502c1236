using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The view of a raster image medium used inside the media management.
    /// </summary>
    public interface IRasterImageModelInternal : IRasterImageModel, IMediaBaseModelInternal
    {
        /// <summary>The stored image (pixels and header) before any view processing; null while not loaded.</summary>
        IOwsRasterImage DefaultRasterImage { get; }
    }
}
