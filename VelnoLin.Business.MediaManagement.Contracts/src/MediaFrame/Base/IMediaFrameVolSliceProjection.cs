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
    }
}
