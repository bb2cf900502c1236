using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik
{
    /// <summary>
    /// Sequence helpers the import and export code uses.
    /// </summary>
    internal static class CollectionHelpers
    {
        /// <summary>The elements with distinct keys, each key's first element kept, in their order.</summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(keySelector(item)))
                    yield return item;
            }
        }

        /// <summary>
        /// Adds the items to the collection behind <paramref name="target"/>; null items add nothing.
        /// Throws <see cref="NotSupportedException"/> when the target is no modifiable collection.
        /// </summary>
        public static void AddRange<T>(this IEnumerable<T> target, IEnumerable<T> items)
        {
            if (items == null)
                return;
            if (!(target is ICollection<T> collection) || collection.IsReadOnly)
                throw new NotSupportedException("The target sequence is no modifiable collection.");
            foreach (var item in items.ToList())
                collection.Add(item);
        }

        /// <summary>
        /// True if both are equal: sequences (other than strings) element by element in order, other
        /// values by <see cref="object.Equals(object, object)"/>; two nulls are equal.
        /// </summary>
        public static bool AreEquals<T>(this T first, T second)
        {
            if (first is System.Collections.IEnumerable firstSequence && !(first is string) &&
                second is System.Collections.IEnumerable secondSequence)
            {
                return firstSequence.Cast<object>().SequenceEqual(secondSequence.Cast<object>());
            }

            return Equals(first, second);
        }
    }
}
