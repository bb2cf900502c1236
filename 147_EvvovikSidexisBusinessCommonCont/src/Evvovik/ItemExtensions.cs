namespace Evvovik
{
    /// <summary>
    /// Helpers that turn a single item into a sequence.
    /// </summary>
    public static class ItemExtensions
    {
        /// <summary>A one-element array holding <paramref name="item"/>.</summary>
        public static T[] AsArray<T>(this T item)
        {
            return new[] { item };
        }
    }
}
