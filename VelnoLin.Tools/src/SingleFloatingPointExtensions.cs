using System;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Tolerant comparison of single precision values, whose rounding noise is far above the
    /// double precision tolerance.
    /// </summary>
    public static class SingleFloatingPointExtensions
    {
        /// <summary>Default tolerance of <see cref="AlmostEqual(float, float)"/>.</summary>
        public const float DefaultEpsilon = 1e-6f;

        /// <summary>True if the two values differ by at most <see cref="DefaultEpsilon"/> (absolute) or relatively.</summary>
        public static bool AlmostEqual(this float value, float other)
        {
            if (value.Equals(other))
            {
                return true;
            }

            float difference = Math.Abs(value - other);
            return difference <= DefaultEpsilon || difference <= DefaultEpsilon * Math.Max(Math.Abs(value), Math.Abs(other));
        }
    }
}
