using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    /// <summary>
    /// Stores media's view information like perspective and rotation.
    /// </summary>
    public class MediaViewInfo
    {
        private readonly System.Windows.Media.Media3D.Point3D focusPoint;
        /// <summary>
        /// A null value means no rotation was given, which is distinct from a zero rotation of (0,
        /// 0, 0).
        /// </summary>
        private readonly Vector3D? viewRotation;

        /// <summary>
        /// Internal, so instances come only from this assembly; the values cannot change after
        /// construction.
        /// </summary>
        internal MediaViewInfo(System.Windows.Media.Media3D.Point3D focusPoint, Vector3D? viewRotation)
        {
            this.focusPoint = focusPoint;
            this.viewRotation = viewRotation;
        }

        /// <summary>
        /// Gets the projected X, Y and Z coordinates of the focus point in 3D.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D FocusPoint => focusPoint;

        /// <summary>
        /// <para>
        /// Gets the clockwise rotation in degrees for each axis (x, y, z).
        /// </para>
        /// </summary>
        public Vector3D? ViewRotation => viewRotation;
    }
}
