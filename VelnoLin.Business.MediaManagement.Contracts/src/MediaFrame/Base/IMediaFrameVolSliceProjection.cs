using System.Windows.Media.Media3D;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A volume frame showing one planar slice of the volume.
    /// </summary>
    public interface IMediaFrameVolSliceProjection : IMediaFrameVolProjection
    {
        /// <summary>
        /// The slice orientation the frame was set to.
        /// </summary>
        OrientedRectangle Slice { get; set; }

        /// <summary>
        /// The slice actually shown (Slice after rotations and moves by the user).
        /// </summary>
        OrientedRectangle EffectiveSlice { get; set; }

        /// <summary>
        /// The point where <paramref name="patientPosition"/> appears on the slice shown: its
        /// projection onto the plane of <see cref="EffectiveSlice"/>, in the frame's projection
        /// space (the space <see cref="IMediaFrameModel.ProjectionToContent"/> takes).
        /// </summary>
        Point3D PatientToProjection(Point3D patientPosition);
    }
}
