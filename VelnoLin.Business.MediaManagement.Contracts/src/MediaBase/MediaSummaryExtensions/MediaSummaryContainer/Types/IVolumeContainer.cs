
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a volume.
    /// </summary>
    public interface IVolumeContainer : IMediaSummaryContainer
    {
    }
}
