using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Filters
{
    /// <summary>
    /// The data filter of a raster image frame that lets the image's stored pixels through
    /// unchanged: the frame's data filter when no other one processes the pixels.
    /// </summary>
    public class IdentityRasterImageSource : IRasterImageSource
    {
        private readonly IRasterImageModel _rasterImage;

        public IdentityRasterImageSource(IRasterImageModel rasterImage)
        {
            _rasterImage = rasterImage ?? throw new ArgumentNullException(nameof(rasterImage));
        }

        /// <summary>The image's stored pixels as they are now (loaded when needed).</summary>
        public IOwsRasterImage RasterImage => _rasterImage.GetDefaultSourceInstance()?.RasterImage;
    }
}
