using System;

namespace Evvovik.Quatato.Utilities;

public static class QuatatoFloatingPointExtensions
{
    /// <summary>
    ///     This is a better check than (x == y) 
    ///     it returns a range of how damn close they are
    ///     within that range they are deemed equal
    /// </summary>
    /// <param name="value"></param>
    /// <param name="toCompare"></param>
    /// <returns></returns>
    public static bool AlmostEqual(this double value, double toCompare)
    {
        // Infinities are equal only to the same signed infinity, because the relative tolerance
        // below would be infinite.
        if (double.IsInfinity(value) || double.IsInfinity(toCompare))
        {
            if (double.IsPositiveInfinity(value))
                return double.IsPositiveInfinity(toCompare);
            if (double.IsNegativeInfinity(value))
                return double.IsNegativeInfinity(toCompare);
            return false;
        }

        // The tolerance is relative to the larger magnitude. Comparing against 0 therefore gives a
        // tolerance of 0, so only an exact zero matches. NaN makes every comparison false.
        var epsilon = Math.Max(Math.Abs(value), Math.Abs(toCompare)) * 1e-15;
        return Math.Abs(value - toCompare) <= epsilon;
    }

    /// <summary>
    ///     This is a better check than (x == y)
    ///     it returns a range of how damn close they are
    ///     within that range they are deemed equal
    /// </summary>
    /// <param name="value"></param>
    /// <param name="toCompare"></param>
    /// <returns></returns>
    public static bool AlmostEqual(this double value, float toCompare)
    {
        // Widening the float to double keeps its exact value, and float rounding error far exceeds
        // 1e-15, so mixed comparisons match only when the values are almost exactly equal.
        return value.AlmostEqual((double)toCompare);
    }

    public static bool AlmostEqual(this float value, double toCompare)
    {
        return ((double)value).AlmostEqual(toCompare);
    }

    public static bool AlmostEqual(this float value, float toCompare)
    {
        return ((double)value).AlmostEqual((double)toCompare);
    }
}
