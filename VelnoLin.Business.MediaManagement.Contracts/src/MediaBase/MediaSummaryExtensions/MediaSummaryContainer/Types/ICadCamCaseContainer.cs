using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a CAD/CAM case.
    /// </summary>
    public interface ICadCamCaseContainer : IMediaSummaryContainer
    {
        IMediaSummary CadCamCase { get; }
    }
}
