/*
 * Keeps objects of a shared base type in a dictionary keyed by string, and guards it with one lock
 * so that writes, reads and removals from several threads don't interleave. Each entry wraps the
 * object together with an optional hash. Storing with a hash reports whether the stored hash
 * changed, so callers can tell when content is unchanged. Reads return an empty result when the
 * key is absent or the stored object is not of the requested subtype. Exceptions raised inside the
 * locked dictionary work are caught and passed to the optional logger as warnings rather than
 * thrown.
 */
namespace VelnoLin.Fundamentals.CachingBehavior;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;

/// <inheritdoc />
public class CachingHelper<T> : ICachingHelper<T>
    where T : class
{
    /// <summary>
    /// Every method uses this single lock for all dictionary access, because Dictionary is not safe
    /// for concurrent use.
    /// </summary>
    private readonly object _cacheLocker;
    protected readonly Dictionary<string, CacheItemContainer<T>> _cache;

    private ILogger? _logger;

    /// <summary>
    /// Instantiates a new instance of the <see cref="CachingHelper{T}"/> class.
    /// </summary>
    /// <param name="loggerService">Optional logger service</param>
    public CachingHelper(ILoggerService? loggerService)
    {
        _cacheLocker = new object();
        _cache = new Dictionary<string, CacheItemContainer<T>>();
        // The logger stays null when no service is given, so the catch blocks then swallow errors
        // silently.
        _logger = loggerService?.GetLogger(typeof(CachingHelper<T>));
    }

    /// <inheritdoc />
    public void ClearCacheItem(string cacheKey)
    {
        // A null key would make the dictionary throw, so it is treated as a no-op here.
        if (cacheKey is null) return;

        try
        {
            lock (_cacheLocker)
            {
                if (_cache.Keys.Contains(cacheKey))
                    _cache.Remove(cacheKey);
            }
        }
        catch (Exception ex)
        {
            _logger?.Warn(ex);
        }
    }

    /// <inheritdoc />
    public void SetCacheItem<TS>(string cacheKey, TS objectToCache)
        where TS : class, T
    {
        SetCacheItem(cacheKey, null, objectToCache);
    }

    /// <inheritdoc />
    public bool SetCacheItem<TS>(string cacheKey, string hashValue, TS objectToCache)
        where TS : class, T
    {
        try
        {
            // The previous hash is read before the entry is overwritten, so the comparison below
            // sees the value being replaced.
            var currentHashValue = GetHashFor<TS>(cacheKey);

            var newCacheItem = new CacheItemContainer<T>(objectToCache, hashValue);
            lock (_cacheLocker)
            {
                _cache[cacheKey] = newCacheItem;
            }

            // True means changed: either no hash was supplied or it differs. For example, if "a"
            // is stored and "a" arrives again the result is false, "b" gives true, and a first
            // store of "a" (previous null) gives true.
            return hashValue is null || hashValue != currentHashValue;
        }
        catch(Exception ex)
        {
            _logger?.Warn(ex);
        }

        // This line is reached only after an exception was logged, and the store is then reported
        // as changed.
        return true;
    }

    /// <inheritdoc />
    public CacheGetResult<TS> GetCacheItem<TS>(string cacheKey)
        where TS : class, T
    {
        CacheItemContainer<T>? cacheItem = null;

        try
        {
            lock (_cacheLocker)
            {
                _cache.TryGetValue(cacheKey, out cacheItem);
            }
        }
        catch (Exception ex)
        {
            _logger?.Warn(ex);
        }

        if(cacheItem is not null)
        {
            if (cacheItem.Value is not null)
            {
                // The stored object may be a different subtype of T, and that case yields the same
                // empty result as a missing key.
                if (cacheItem.Value as TS is not null)
                    return new CacheGetResult<TS>((cacheItem.Value as TS)!, cacheKey);
                else
                    return new CacheGetResult<TS>();
            }
            else
            {
                // The entry exists but holds null, so the result keeps the key and differs from a
                // miss.
                return new CacheGetResult<TS>(null!, cacheKey);
            }
        }

        return new CacheGetResult<TS>();
    }

    /// <inheritdoc />
    public void ClearAllCacheItemsStartingWith(string prefix)
    {
        try
        {
            // Matching keys are copied into a list first, because removing entries while
            // enumerating the dictionary would throw.
            lock (_cacheLocker)
                foreach (var key in _cache.Where(kvp => kvp.Key.StartsWith(prefix)).Select(kvp => kvp.Key).ToList())
                    _cache.Remove(key);
        }
        catch (Exception ex)
        {
            _logger?.Warn(ex);
        }
    }

    /// <inheritdoc />
    public void ClearAllCacheItemsContaining(string infix)
    {
        try
        {
            // The keys are copied first for the same reason, and the match is a substring test
            // anywhere in the key.
            lock (_cacheLocker)
                foreach (var key in _cache.Where(kvp => kvp.Key.Contains(infix)).Select(kvp => kvp.Key).ToList())
                    _cache.Remove(key);
        }
        catch (Exception ex)
        {
            _logger?.Warn(ex);
        }
    }

    /// <inheritdoc />
    public void ClearCache()
    {
        try
        {
            lock (_cacheLocker)
            {
                _cache.Clear();
            }
        }
        catch (Exception ex)
        {
            _logger?.Warn(ex);
        }
    }

    /// <summary>
    /// The method returns null both when the key is missing and when the entry was stored without a
    /// hash.
    /// </summary>
    private string? GetHashFor<TS>(string cacheKey)
        where TS : class, T
    {
        CacheItemContainer<T>? cacheItem = null;

        try
        {
            lock (_cacheLocker)
            {
                _cache.TryGetValue(cacheKey, out cacheItem);
            }
        }
        catch (Exception ex)
        {
            _logger?.Warn(ex);
        }

        return cacheItem?.HashValue;
    }

    /// <summary>
    /// The internal shape of cache items.
    /// </summary>
    protected class CacheItemContainer<TS>
        where TS : class, T
    {
        /// <summary>
        /// Instantiates a new <see cref="CacheItemContainer{T}"/> instance.
        /// </summary>
        /// <param name="value">The actual value.</param>
        /// <param name="hashValue">The hash of the value.</param>
        public CacheItemContainer(TS value, string hashValue)
            => (Value, HashValue) = (value, hashValue);

        internal TS Value;
        internal string HashValue;
    }
}
