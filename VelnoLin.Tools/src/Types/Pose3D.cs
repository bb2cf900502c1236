using System;
using System.Globalization;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A rigid pose in 3D: a rotation given as roll (about X), pitch (about Y) and yaw (about Z) in
    /// degrees, applied in that order, followed by a translation (X, Y, Z). Matrices use the WPF
    /// row-vector convention (point * matrix).
    /// </summary>
    public struct Pose3D : IEquatable<Pose3D>
    {
        private const double Epsilon = 1e-9;

        /// <summary>No rotation and no translation.</summary>
        public static readonly Pose3D Neutral = new Pose3D(0, 0, 0, 0, 0, 0);

        public Pose3D(double roll, double pitch, double yaw) : this(roll, pitch, yaw, 0, 0, 0)
        {
        }

        public Pose3D(double roll, double pitch, double yaw, double x, double y, double z)
        {
            Roll = roll;
            Pitch = pitch;
            Yaw = yaw;
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>Rotation about the X axis in degrees.</summary>
        public double Roll { get; }

        /// <summary>Rotation about the Y axis in degrees.</summary>
        public double Pitch { get; }

        /// <summary>Rotation about the Z axis in degrees.</summary>
        public double Yaw { get; }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        /// <summary>
        /// The pose that undoes this one: applying this pose and then the inverse leaves every point where it was.
        /// </summary>
        public Pose3D Inverse()
        {
            var r = RotationRows();

            // The inverse rotation is the transposed matrix.
            var t = new double[3, 3];
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    t[i, j] = r[j, i];
                }
            }

            // p = (p' - translation) * R^T, so the new translation is -translation * R^T.
            var x = -(X * t[0, 0] + Y * t[1, 0] + Z * t[2, 0]);
            var y = -(X * t[0, 1] + Y * t[1, 1] + Z * t[2, 1]);
            var z = -(X * t[0, 2] + Y * t[1, 2] + Z * t[2, 2]);

            FromRotation(t, out var roll, out var pitch, out var yaw);
            return new Pose3D(roll, pitch, yaw, x, y, z);
        }

        /// <summary>The pose as an affine matrix: rotation in the upper 3x3 block, translation in the offset row.</summary>
        public Matrix3D ToMatrix()
        {
            var r = RotationRows();
            return new Matrix3D(
                r[0, 0], r[0, 1], r[0, 2], 0,
                r[1, 0], r[1, 1], r[1, 2], 0,
                r[2, 0], r[2, 1], r[2, 2], 0,
                X, Y, Z, 1);
        }

        public bool Equals(Pose3D other)
        {
            return Roll.Equals(other.Roll) && Pitch.Equals(other.Pitch) && Yaw.Equals(other.Yaw) &&
                   X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj) => obj is Pose3D other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = Roll.GetHashCode();
                hash = (hash * 397) ^ Pitch.GetHashCode();
                hash = (hash * 397) ^ Yaw.GetHashCode();
                hash = (hash * 397) ^ X.GetHashCode();
                hash = (hash * 397) ^ Y.GetHashCode();
                return (hash * 397) ^ Z.GetHashCode();
            }
        }

        public static bool operator ==(Pose3D left, Pose3D right) => left.Equals(right);

        public static bool operator !=(Pose3D left, Pose3D right) => !left.Equals(right);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Roll={0}, Pitch={1}, Yaw={2}, X={3}, Y={4}, Z={5}", Roll, Pitch, Yaw, X, Y, Z);
        }

        // Rx(roll) * Ry(pitch) * Rz(yaw) in row-vector form.
        private double[,] RotationRows()
        {
            double a = ToRadians(Roll), b = ToRadians(Pitch), g = ToRadians(Yaw);
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cg = Math.Cos(g), sg = Math.Sin(g);
            return new[,]
            {
                { cb * cg, cb * sg, -sb },
                { sa * sb * cg - ca * sg, sa * sb * sg + ca * cg, sa * cb },
                { ca * sb * cg + sa * sg, ca * sb * sg - sa * cg, ca * cb }
            };
        }

        private static void FromRotation(double[,] m, out double roll, out double pitch, out double yaw)
        {
            var sinPitch = Math.Max(-1.0, Math.Min(1.0, -m[0, 2]));
            pitch = Math.Asin(sinPitch);
            if (Math.Abs(Math.Cos(pitch)) > Epsilon)
            {
                roll = Math.Atan2(m[1, 2], m[2, 2]);
                yaw = Math.Atan2(m[0, 1], m[0, 0]);
            }
            else
            {
                // Gimbal lock: roll and yaw turn about the same axis, so all of it goes to roll.
                yaw = 0;
                roll = Math.Atan2(-m[2, 1], m[1, 1]);
            }

            roll = ToDegrees(roll);
            pitch = ToDegrees(pitch);
            yaw = ToDegrees(yaw);
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

        private static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
    }
}
