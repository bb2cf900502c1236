
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a raster image computed from other media.
    /// </summary>
    public interface IComputedRasterImageContainer : IRasterImageContainer
    {
    }
}
