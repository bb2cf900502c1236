
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A volume frame showing one planar slice of the volume.
    /// </summary>
    public interface IMediaFrameVolSliceProjection : IMediaFrameVolProjection
    {
    }
}
