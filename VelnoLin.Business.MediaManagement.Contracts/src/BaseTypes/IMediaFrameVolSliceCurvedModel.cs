using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// A volume frame showing a slice along the panorama curve.
    /// </summary>
    public interface IMediaFrameVolSliceCurvedModel : IMediaFrameVolSliceProjection
    {
        Matrix3D EffectiveVolumeViewTransformation { get; }

        PanoramaRegion EffectivePanoramaRegion { get; }
    }
}
