namespace VelnoLin.Fundamentals.CachingBehavior
{
    /// <summary>
    /// Class for representing the result of a <see cref="ICache.TryGetValue"/> request.
    /// </summary>
    public class CacheGetResult<T> where T : class
    {
        /// <summary>
        /// Stays null from the parameterless constructor, so on a miss ResultValue is null.
        /// </summary>
        private readonly T result;
        private readonly bool success;
        private readonly string hitKey;

        /// <summary>
        /// Gets the Cached Result value.
        /// </summary>
        public T ResultValue => result;

        /// <summary>
        /// Gets whether or not the cache contains data.
        /// </summary>
        public bool ContainsData => success;

        /// <summary>
        /// Default constructor. If no value was cached, this result should also be empty.
        /// </summary>
        public CacheGetResult()
        {
            // The fields are readonly, so an empty result stays a miss for its whole lifetime.
            hitKey = null;
            success = false;
        }

        /// <summary>
        /// Gets the computed Hit Key for the cached value, if there is one.
        /// </summary>
        /// <remarks>Value is null if there is no hit.</remarks>
        public string HitKey => hitKey;

        /// <summary>
        /// Creates a new result with the given cache result and key.
        /// </summary>
        /// <param name="result">The cache result.</param>
        /// <param name="key">The cache key.</param>
        public CacheGetResult(T result, string key)
        {
            this.result = result;
            // Set even when result or key is null, so ContainsData reports a hit for any value
            // passed here; callers should test ContainsData rather than compare ResultValue to
            // null.
            this.success = true;
            this.hitKey = key;
        }
    }
}
