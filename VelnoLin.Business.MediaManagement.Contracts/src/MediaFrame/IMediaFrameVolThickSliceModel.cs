using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A slice projection of a volume that averages a slab of some thickness (e.g. a ceph view).
    /// </summary>
    public interface IMediaFrameVolThickSliceModel : IMediaFrameVolSliceProjection
    {
    }
}
