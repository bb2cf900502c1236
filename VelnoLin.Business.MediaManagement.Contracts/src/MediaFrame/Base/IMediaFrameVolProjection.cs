using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A frame that projects a volume (slice, panorama, 3D rendering, ...).
    /// </summary>
    public interface IMediaFrameVolProjection : IMediaFrameModel
    {
        IVolumeModel Volume { get; }

        VolumeProjectionType ProjectionType { get; }

        Matrix3D? CustomVolumeViewTransformation { get; set; }

        /// <summary>
        /// The rotation of the view about its U, V and Z axes, in degrees.
        /// </summary>
        Rotation Rotation { get; set; }
    }
}
