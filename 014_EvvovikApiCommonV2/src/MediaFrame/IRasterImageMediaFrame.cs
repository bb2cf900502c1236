using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents a RasterImageMediaFrame.
    /// </summary>
    public interface IRasterImageMediaFrame : IMediaFrame
    {
        /// <summary>
        /// Gets the raster image.
        /// </summary>
        IRasterImageContainer RasterImage { get; }
    }
}
