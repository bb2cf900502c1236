
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The container of a volume that carries a surface (e.g. a face scan registered to it); its
    /// projections belong to the surface rather than to the volume.
    /// </summary>
    public interface IVolumeWithSurfaceContainer : IVolumeContainer
    {
    }
}
