using System;
using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.Extensions
{
    /// <summary>
    /// Floating point comparisons do not work like you might expect. Be careful with them. Use approximate matches instead.
    /// https://stackoverflow.com/a/3874852
    /// https://stackoverflow.com/questions/2411392/double-epsilon-for-equality-greater-than-less-than-less-than-or-equal-to-gre
    /// </summary>
    public static class FloatingPointExtensions
    {
        /// <summary>
        /// Compare floating point numbers using the default tolerance of 15 decimal places.
        /// Check this meta: https://stackoverflow.com/questions/5370059/c-sharp-math-close-to-compare-floating-point-values
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toCompare"></param>
        /// <returns></returns>
        public static bool AlmostEqual(this double value, double toCompare)
        {
            // Infinities are matched by sign first, because a relative tolerance scaled by
            // infinity would be infinite or NaN and could not give a meaningful answer.
            if (double.IsPositiveInfinity(value))
                return double.IsPositiveInfinity(toCompare);

            if (double.IsNegativeInfinity(value))
                return double.IsNegativeInfinity(toCompare);

            // Reached only with a finite value, so any infinite counterpart can never be equal to
            // it.
            if (double.IsInfinity(toCompare))
                return false;

            var absValue = Math.Abs(value);
            var absToCompare = Math.Abs(toCompare);
            var max = Math.Max(absValue, absToCompare);

            // The tolerance is relative to the larger magnitude, e.g. comparing 1000 and
            // 1000.0000000000001 gives an epsilon of 1e-12. When both values are 0 the epsilon is
            // 0 and only an exact match passes. A NaN on either side makes the result false.
            var epsilon = max * 1e-15;

            return Math.Abs(value - toCompare) <= epsilon;
        }

        /// <summary>
        /// Compare floating point numbers using the default tolerance of 15 decimal places.
        /// Check this meta: https://stackoverflow.com/questions/5370059/c-sharp-math-close-to-compare-floating-point-values
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toCompare"></param>
        /// <returns></returns>
        public static bool AlmostEqual(this double? value, double? toCompare)
        {
            // Two missing values count as equal, and a missing value never equals a present one.
            if (value == null && toCompare == null)
                return true;

            if (value == null && toCompare != null)
                return false;

            if (value != null && toCompare == null)
                return false;

            // Both values are known to be present here, so reading Value cannot throw.
            return value.Value.AlmostEqual(toCompare.Value);
        }

        /// <summary>
        /// Check if two floating point numbers are equal with a custom tolerance.
        /// <see href="https://stackoverflow.com/questions/5370059/c-sharp-math-close-to-compare-floating-point-values"/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toCompare"></param>
        /// <param name="epsilon">The tolerance for being "almost equal".</param>
        /// <returns>True if the difference between <paramref name="value"/> and <paramref name="toCompare"/> is within the specified <paramref name="epsilon"/>.</returns>
        public static bool AlmostEqual(this double value, double toCompare, double epsilon)
        {
            // The infinity rules match the relative overload, so the result does not depend on the
            // magnitude of the epsilon.
            if (double.IsPositiveInfinity(value))
                return double.IsPositiveInfinity(toCompare);

            if (double.IsNegativeInfinity(value))
                return double.IsNegativeInfinity(toCompare);

            if (double.IsInfinity(toCompare))
                return false;

            // This is an absolute tolerance: 1.0 and 1.05 with epsilon 0.1 are equal, regardless
            // of their scale.
            return Math.Abs(value - toCompare) <= epsilon;
        }
        
        /// <summary>
        /// Check if two vectors are equal, with a custom tolerance.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toCompare"></param>
        /// <param name="epsilon">The tolerance for being "almost equal".</param>
        /// <returns></returns>
        public static bool AlmostEqual(this Vector value, Vector toCompare, double epsilon)
        {
            // Each component is checked on its own with the same absolute epsilon. This is not a
            // check on the length of the difference vector.
            if (!value.X.AlmostEqual(toCompare.X, epsilon))
                return false;

            return value.Y.AlmostEqual(toCompare.Y, epsilon);
        }

        /// <summary>
        /// The float is widened to double, but the relative 1e-15 tolerance is far tighter than
        /// float precision. Because of that, the comparison works out as almost exact.
        /// </summary>
        public static bool AlmostEqual(this double value, float toCompare)
            => AlmostEqual(value, (double)toCompare);

        public static bool AlmostEqual(this float value, double toCompare)
            => AlmostEqual((double)value, toCompare);

        public static bool AlmostEqual(this float value, float toCompare)
            => AlmostEqual((double)value, (double)toCompare);
    }
}
