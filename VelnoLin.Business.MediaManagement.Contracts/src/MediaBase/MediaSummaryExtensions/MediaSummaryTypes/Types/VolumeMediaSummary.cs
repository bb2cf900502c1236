using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
    /// <summary>
    /// The summary of a volume in a media summary tree.
    /// </summary>
    public class VolumeMediaSummary : TypedMediaSummary
    {
        public VolumeMediaSummary(IMediaSummary summary)
            : base(summary)
        {
        }
    }
}
