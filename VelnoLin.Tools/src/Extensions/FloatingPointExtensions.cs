using System;

namespace VelnoLin.Tools.Extensions
{
    public static class FloatingPointExtensions
    {
        /// <summary>Default tolerance of <see cref="AlmostEqual(double, double)"/>.</summary>
        public const double DefaultEpsilon = 1e-9;

        /// <summary>True if the two values differ by at most <see cref="DefaultEpsilon"/> (absolute) or relatively.</summary>
        public static bool AlmostEqual(this double value, double other)
        {
            return AlmostEqual(value, other, DefaultEpsilon);
        }

        public static bool AlmostEqual(this double value, double other, double epsilon)
        {
            if (value.Equals(other))
                return true;
            double difference = Math.Abs(value - other);
            return difference <= epsilon || difference <= epsilon * Math.Max(Math.Abs(value), Math.Abs(other));
        }

        /// <summary>True if both components of the two vectors are almost equal (see <see cref="AlmostEqual(double, double, double)"/>).</summary>
        public static bool AlmostEqual(this System.Windows.Vector value, System.Windows.Vector other, double epsilon)
        {
            return AlmostEqual(value.X, other.X, epsilon) && AlmostEqual(value.Y, other.Y, epsilon);
        }
    }
}
