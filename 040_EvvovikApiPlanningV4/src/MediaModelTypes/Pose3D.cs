/*
 * Public pose of roll, pitch, yaw and a translation. It wraps the VelnoLin Pose3D and reads every
 * value back from it. Equality compares the six values with AlmostEqual instead of exact double
 * comparison.
 */
using VelnoLin.Tools.Types;

using VelnoLin.Tools.Extensions;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public sealed class Pose3D
    {
        private readonly VelnoLin.Tools.Types.Pose3D _owsPose;
        /// <summary>
        /// The translation defaults to zero, so passing three arguments gives a pure rotation.
        /// </summary>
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
            // Requires the exact same runtime type, so a VelnoLin Pose3D never equals this
            // wrapper.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var otherPose = (Pose3D)obj;
            return Roll.AlmostEqual(otherPose.Roll) && Pitch.AlmostEqual(otherPose.Pitch) &&
                   Yaw.AlmostEqual(otherPose.Yaw) && X.AlmostEqual(otherPose.X) && Y.AlmostEqual(otherPose.Y) &&
                   Z.AlmostEqual(otherPose.Z);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
