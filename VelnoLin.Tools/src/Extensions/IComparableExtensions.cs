using System;

namespace VelnoLin.Tools.Extensions
{
    public static class IComparableExtensions
    {
        /// <summary>Limits <paramref name="value"/> to the range [<paramref name="min"/>, <paramref name="max"/>].</summary>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }
    }
}
