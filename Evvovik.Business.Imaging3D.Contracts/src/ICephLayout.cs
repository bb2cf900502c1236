using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Cephalometric layout: a ceph projection and a slice at right angles to it, each with its
    /// orientation.
    /// </summary>
    public interface ICephLayout : IImaging3DLayout
    {
        IMediaFrameVolSliceProjection CephVolume { get; }

        IMediaFrameVolSliceProjection SliceVolume { get; }

        OrientedRectangle CephOrientation { get; }

        OrientedRectangle SliceOrientation { get; }
    }
}
