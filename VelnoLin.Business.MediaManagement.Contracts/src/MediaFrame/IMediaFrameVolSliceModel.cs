using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A frame showing a planar slice of a volume.
    /// </summary>
    public interface IMediaFrameVolSliceModel : IMediaFrameVolSliceProjection
    {
    }
}
