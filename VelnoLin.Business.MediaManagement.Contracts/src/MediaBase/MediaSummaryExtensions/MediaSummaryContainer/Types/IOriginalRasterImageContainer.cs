
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of an original (acquired) raster image.
    /// </summary>
    public interface IOriginalRasterImageContainer : IRasterImageContainer
    {
        /// <summary>
        /// The containers of the raster images computed from this one (its computed descendants).
        /// </summary>
        System.Collections.Generic.IReadOnlyCollection<IComputedRasterImageContainer> Projections { get; }
    }
}
