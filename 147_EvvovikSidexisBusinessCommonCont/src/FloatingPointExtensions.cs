using System;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    /// <summary>
    /// Approximate comparison of floating point values for this assembly.
    /// </summary>
    internal static class FloatingPointExtensions
    {
        /// <summary>
        /// True when both values differ by at most 1e-15 relative to the larger magnitude; infinities
        /// only equal the same infinity, NaN equals nothing, and two zeros are equal.
        /// </summary>
        public static bool AlmostEqual(this double value, double toCompare)
        {
            if (double.IsPositiveInfinity(value))
                return double.IsPositiveInfinity(toCompare);

            if (double.IsNegativeInfinity(value))
                return double.IsNegativeInfinity(toCompare);

            if (double.IsInfinity(toCompare))
                return false;

            var epsilon = Math.Max(Math.Abs(value), Math.Abs(toCompare)) * 1e-15;
            return Math.Abs(value - toCompare) <= epsilon;
        }
    }
}
