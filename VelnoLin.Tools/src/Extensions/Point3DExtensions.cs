using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Helpers for 3D points.
    /// </summary>
    public static class Point3DExtensions
    {
        /// <summary>A new point with the same coordinates.</summary>
        public static Point3D Copy(this Point3D point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }
    }
}
