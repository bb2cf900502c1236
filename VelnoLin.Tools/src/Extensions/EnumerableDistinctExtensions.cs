using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Distinct by a key on sequences.
    /// </summary>
    public static class EnumerableDistinctExtensions
    {
        /// <summary>
        /// The items with distinct keys, the first item of each key kept, in their order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            return DistinctByIterator(source, keySelector);
        }

        private static IEnumerable<T> DistinctByIterator<T, TKey>(IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
