namespace VelnoLin.Fundamentals.CachingBehavior;

/// <summary>
/// TS must derive from T, so one helper serves one type family.
/// </summary>
public interface ICachingHelper<T> where T : class
{
    /// <summary>
    /// Returns the object stored in the specified cachekey if present.
    /// </summary>
    CacheGetResult<TS> GetCacheItem<TS>(string cacheKey)
        where TS : class, T;

    /// <summary>
    /// Stores the item without any hash comparison; the bool overload is the one that skips writes
    /// when the hash is unchanged.
    /// </summary>
    void SetCacheItem<TS>(string cacheKey, TS objectToCache)
        where TS : class, T;

    /// <summary>
    /// Sets a cache item if the provided hashValue is different than whats stored.
    /// </summary>
    /// <param name="cacheKey">Key to set the data to</param>
    /// <param name="hashValue">Represents the data.</param>
    /// <param name="objectToCache">Object to cache</param>
    /// <typeparam name="TS">Type to cache</typeparam>
    /// <returns>Whether the cache was updated.</returns>
    bool SetCacheItem<TS>(string cacheKey, string hashValue, TS objectToCache)
        where TS : class, T;
    
    /// <summary>
    /// Clears the specified cache item
    /// </summary>
    void ClearCacheItem(string cacheKey);

    /// <summary>
    /// Removes every entry whose key begins with the prefix.
    /// </summary>
    void ClearAllCacheItemsStartingWith(string prefix);
    
    /// <summary>
    /// Removes every entry whose key contains the infix anywhere.
    /// </summary>
    void ClearAllCacheItemsContaining(string infix);
    
    void ClearCache();
}
