
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a raster image computed from other media.
    /// </summary>
    public interface IComputedRasterImageContainer : IRasterImageContainer
    {
        /// <summary>
        /// The container of the original raster image this one is computed from; null when none stands above it.
        /// </summary>
        IOriginalRasterImageContainer OriginalRasterImage { get; }
    }
}
