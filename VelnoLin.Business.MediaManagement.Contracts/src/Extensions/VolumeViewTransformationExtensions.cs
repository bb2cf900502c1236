using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Extensions
{
    /// <summary>
    /// Conversions of a frame's volume-to-view transformation.
    /// </summary>
    public static class VolumeViewTransformationExtensions
    {
        /// <summary>
        /// The transformation as a matrix of its own (a copy), so a caller can invert or append to
        /// it without changing the frame's transformation.
        /// </summary>
        public static Matrix3D ToMatrix(this Matrix3D transformation)
        {
            return transformation;
        }
    }
}
