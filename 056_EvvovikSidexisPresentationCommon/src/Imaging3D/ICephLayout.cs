using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D
{
    /// <summary>
    /// 3D layout for the cephalometric modes, pairing a ceph projection with a slice view, each
    /// with its own oriented rectangle.
    /// </summary>
    public interface ICephLayout : IImaging3DLayout
    {
        /// <summary>
        /// The ceph volume.
        /// </summary>
        IMediaFrameVolSliceProjection CephVolume { get; }

        /// <summary>
        /// The slice volume.
        /// </summary>
        IMediaFrameVolSliceProjection SliceVolume { get; }

        /// <summary>
        /// Orientation of Ceph volume.
        /// </summary>
        OrientedRectangle CephOrientation { get; }

        /// <summary>
        /// Orientation of Slice volume.
        /// </summary>
        OrientedRectangle SliceOrientation { get; }

    }
}
