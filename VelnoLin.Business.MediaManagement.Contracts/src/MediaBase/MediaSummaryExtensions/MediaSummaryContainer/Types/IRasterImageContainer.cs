using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a raster image (and the scan it belongs to).
    /// </summary>
    public interface IRasterImageContainer : IMediaSummaryContainer
    {
        IMediaSummary RasterImage { get; }

        IMediaSummary TryGetScan();
    }
}
