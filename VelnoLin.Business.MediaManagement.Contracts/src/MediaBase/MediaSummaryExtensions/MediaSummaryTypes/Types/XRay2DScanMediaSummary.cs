using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
    /// <summary>
    /// The summary of a 2D X-ray scan in a media summary tree.
    /// </summary>
    public class XRay2DScanMediaSummary : TypedMediaSummary
    {
        public XRay2DScanMediaSummary(IMediaSummary summary)
            : base(summary)
        {
        }
    }
}
