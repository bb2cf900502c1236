/*
 * Media frame that carries a raster image container, set once at construction.
 */
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class RasterImageMediaFrame : MediaFrame, IRasterImageMediaFrame
    {
        public RasterImageMediaFrame(IRasterImageContainer rasterImage)
        {
            RasterImage = rasterImage;
        }

        public IRasterImageContainer RasterImage { get; private set; }
    }
}
