using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions
{
    /// <summary>
    /// Finds the media summary container a loaded medium belongs to.
    /// </summary>
    public interface IMediaBaseModelToSummaryHelper
    {
        IMediaSummaryContainer GetMediaContainerForRepresentative(IMediaBaseModel mediaBaseModel);
    }
}
