/*
 * Holds a computed raster image together with its scan, as the base container does, and adds a
 * link to an original raster image container. The original is built by the Lazy on the first read
 * of OriginalRasterImage and the same instance is returned on later reads.
 */
using System;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    internal class ComputedRasterImageContainer : RasterImageContainer, IComputedRasterImageContainer
    {
        private readonly Lazy<IOriginalRasterImageContainer> _originalRasterImage;

        public ComputedRasterImageContainer(IRasterImageMediaSummary rasterImage, IScanMediaSummary scan, Lazy<IOriginalRasterImageContainer> originalRasterImage) 
            : base(rasterImage, scan) 
        {
            _originalRasterImage = originalRasterImage;
        }
        
        public IOriginalRasterImageContainer OriginalRasterImage => _originalRasterImage.Value;
    }
}
