
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// VolumeProjectionType values used by the callers.
    /// </summary>
    public enum VolumeProjectionType
    {
        /// <summary>
        /// Implicit values start at 0, so a default value is Panorama, and reordering renumbers
        /// members.
        /// </summary>
        Panorama,
        Perspective3D,
        Planar,
        Planar3D,
        Slice,
        SliceCurved,
        SliceThick,
        Thin,
        Volume2D,
        Volume3D,
        VolumePan,
        VolumeRender3D,
        VolumeStandard,
        VolumeThin,
    }
}
