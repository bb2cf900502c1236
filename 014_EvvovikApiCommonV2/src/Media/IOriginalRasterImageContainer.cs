using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Projections is the reverse of IComputedRasterImageContainer.OriginalRasterImage.
    /// </summary>
    public interface IOriginalRasterImageContainer : IRasterImageContainer
    {
        /// <summary>
        /// Gets all computed raster images that have this original raster image as ancestor.
        /// </summary>
        IReadOnlyCollection<IComputedRasterImageContainer> Projections { get; }
    }
}
