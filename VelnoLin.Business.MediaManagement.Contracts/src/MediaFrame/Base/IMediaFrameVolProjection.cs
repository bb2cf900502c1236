using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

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
    }
}
