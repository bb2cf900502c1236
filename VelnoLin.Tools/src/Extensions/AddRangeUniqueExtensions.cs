namespace System.Collections.Generic
{
    /// <summary>
    /// Adding several items to a collection without creating duplicates.
    /// </summary>
    public static class AddRangeUniqueExtensions
    {
        /// <summary>
        /// Adds each item of <paramref name="items"/> that <paramref name="collection"/> does not
        /// contain yet (by <see cref="ICollection{T}.Contains"/>), in order.
        /// </summary>
        public static void AddRangeUnique<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (!collection.Contains(item))
                {
                    collection.Add(item);
                }
            }
        }
    }
}
