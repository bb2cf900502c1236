namespace Evvovik
{
    /// <summary>
    /// Sequence helpers the user configuration uses.
    /// </summary>
    internal static class CollectionHelpers
    {
        /// <summary>A one-element array holding <paramref name="item"/>.</summary>
        public static T[] AsArray<T>(this T item)
        {
            return new[] { item };
        }
    }
}
