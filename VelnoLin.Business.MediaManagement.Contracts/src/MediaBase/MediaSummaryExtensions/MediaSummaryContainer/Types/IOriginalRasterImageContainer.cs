
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of an original (acquired) raster image.
    /// </summary>
    public interface IOriginalRasterImageContainer : IRasterImageContainer
    {
    }
}
