/*
 * Holds a pose as roll, pitch, yaw and a position offset, which default to zero, and keeps the
 * values in the wrapped library type.
 */
using VelnoLin.Tools.Extensions;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Wraps the VelnoLin pose so that the VelnoLin type stays out of the public surface.
    /// </summary>
    public sealed class Pose3D
    {
        /// <summary>
        /// Every property reads from this instance, so the wrapped object is the only store for the
        /// values.
        /// </summary>
        private readonly VelnoLin.Tools.Types.Pose3D _owsPose;

        public Pose3D(double roll, double pitch, double yaw, double x = 0, double y = 0, double z = 0)
        {
            _owsPose = new VelnoLin.Tools.Types.Pose3D(roll, pitch, yaw, x, y, z);
        }
        public double Roll { get { return _owsPose.Roll; } }
        public double Pitch { get { return _owsPose.Pitch; } }
        public double Yaw { get { return _owsPose.Yaw; } }
        public double X { get { return _owsPose.X; } }
        public double Y { get { return _owsPose.Y; } }
        public double Z { get { return _owsPose.Z; } }

        public override bool Equals(object obj)
        {
            // A type check means a null argument or an object of any other type is never equal.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            var p = (Pose3D)obj;
            // The six components are compared with AlmostEqual rather than ==, so small
            // floating-point differences still count as equal.
            return ((Roll.AlmostEqual(p.Roll)) &&
                    (Pitch.AlmostEqual(p.Pitch)) &&
                    (Yaw.AlmostEqual(p.Yaw)) &&
                    (X.AlmostEqual(p.X)) &&
                    (Y.AlmostEqual(p.Y)) &&
                    (Z.AlmostEqual(p.Z)));
        }

        public override int GetHashCode()
        {
            // Only the position enters the hash, so poses that differ only in rotation get the
            // same hash.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }
    }
}
