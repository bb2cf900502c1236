using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions
{
    public static class StringExtensions
    {
        /// <summary>Same as <see cref="string.IsNullOrEmpty(string)"/> (the extension form is VelnoLin.Tools.StringExtensions).</summary>
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>True if <paramref name="value"/> is neither null nor empty.</summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>Same as <see cref="string.IsNullOrWhiteSpace(string)"/> (the extension form is <see cref="StringWhiteSpaceExtensions"/>).</summary>
        public static bool IsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>True if <paramref name="value"/> has a character that is not white space (the extension form is <see cref="StringWhiteSpaceExtensions"/>).</summary>
        public static bool IsNotNullOrWhiteSpace(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }

    public static class EnumerableEmptinessExtensions
    {
        /// <summary>True if <paramref name="source"/> has at least one element.</summary>
        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }
    }
}
