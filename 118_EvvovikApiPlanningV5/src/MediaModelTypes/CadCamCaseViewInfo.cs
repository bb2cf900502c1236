/*
 * Describes a view onto a CAD/CAM case: a focus point plus an optional rotation, both kept by the
 * MediaViewInfo base.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    public sealed class CadCamCaseViewInfo : MediaViewInfo
    {
        /// <summary>
        /// The constructor is public, unlike VolumeViewInfo's internal one, so callers outside the
        /// assembly can build this view.
        /// </summary>
        public CadCamCaseViewInfo(System.Windows.Media.Media3D.Point3D focusPoint, Vector3D? viewRotation) : base(focusPoint, viewRotation) { }
    }
}
