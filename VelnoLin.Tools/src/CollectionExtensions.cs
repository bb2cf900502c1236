using System;
using System.Collections.Generic;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Helpers on sequences and strings.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Splits the sequence, in order, into lists of <paramref name="chunkSize"/> items; the last list
        /// holds the rest. An empty sequence gives no list. Throws <see cref="ArgumentOutOfRangeException"/>
        /// for a size below 1.
        /// </summary>
        public static IEnumerable<IList<T>> Chunkify<T>(this IEnumerable<T> source, int chunkSize)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (chunkSize < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(chunkSize), chunkSize, "The chunk size must be at least 1.");
            }

            return ChunkifyIterator(source, chunkSize);
        }

        private static IEnumerable<IList<T>> ChunkifyIterator<T>(IEnumerable<T> source, int chunkSize)
        {
            var chunk = new List<T>(chunkSize);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }

            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }
    }

    /// <summary>
    /// String comparisons.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>Ordinal comparison ignoring case; two nulls are equal, null and a string are not.</summary>
        public static bool EqualsCaseInsensitive(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Same as <see cref="string.IsNullOrEmpty"/>.</summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
