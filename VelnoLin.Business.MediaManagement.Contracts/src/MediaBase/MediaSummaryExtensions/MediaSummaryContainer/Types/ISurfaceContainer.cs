
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a surface (e.g. a face scan), shown in a 3D perspective view.
    /// </summary>
    public interface ISurfaceContainer : IMediaSummaryContainer
    {
    }
}
