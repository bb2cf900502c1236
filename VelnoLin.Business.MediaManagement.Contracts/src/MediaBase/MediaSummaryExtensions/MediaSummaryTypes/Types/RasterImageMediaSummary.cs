using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
    /// <summary>
    /// The summary of a raster image in a media summary tree.
    /// </summary>
    public class RasterImageMediaSummary : TypedMediaSummary
    {
        public RasterImageMediaSummary(IMediaSummary summary)
            : base(summary)
        {
        }
    }
}
