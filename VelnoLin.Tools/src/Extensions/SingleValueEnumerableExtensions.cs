using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Wraps a single value (an enum value, a number, ...) into a sequence of that one value.
    /// Limited to value types, so that it never competes with the sequence methods on
    /// collections.
    /// </summary>
    public static class SingleValueEnumerableExtensions
    {
        public static IEnumerable<T> AsEnumerable<T>(this T value) where T : struct
        {
            yield return value;
        }
    }
}
