using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    /// <summary>
    /// Internal constructor; only this assembly creates volume view infos.
    /// </summary>
    public sealed class VolumeViewInfo : MediaViewInfo
    {
        internal VolumeViewInfo(System.Windows.Media.Media3D.Point3D focusPoint, Vector3D? viewRotation) : base(focusPoint, viewRotation) { }
    }
}
