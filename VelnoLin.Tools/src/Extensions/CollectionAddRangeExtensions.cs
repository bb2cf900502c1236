using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Adding several items at once to collections that have no AddRange of their own (sets,
    /// observable collections).
    /// </summary>
    public static class CollectionAddRangeExtensions
    {
        /// <summary>
        /// Adds each of <paramref name="items"/> to <paramref name="collection"/> in turn (a set keeps
        /// only the ones it does not hold yet); null items add nothing.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
