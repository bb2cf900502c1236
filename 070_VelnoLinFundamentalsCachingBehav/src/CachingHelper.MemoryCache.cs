/*
 * Wraps the process-wide MemoryCache.Default in a static read-through helper keyed by string. Each
 * EnforceCacheItem overload folds its arguments into a parameterless delegate and passes it to
 * GetFromCacheOrInvokeMethod. That method returns the cached value, or invokes the delegate and
 * stores the result with an absolute expiration from GetCacheItemPolicy. Writes, removals and
 * GetCacheItem reads take the shared CacheLocker. Null results are cached as a sentinel, so they
 * are not recomputed until they expire.
 */
using System;
using System.Linq;
using System.Runtime.Caching;

namespace VelnoLin.Fundamentals.CachingBehavior
{
	public class CachingHelper
	{
		private static readonly object CacheLocker = 0;
		/// <summary>
		/// Stored in place of a null result because MemoryCache cannot hold null values; readers
		/// turn it back into default(TResult).
		/// </summary>
		private static readonly object NullValue = new object();

		/// <summary>
		/// Expiration is fixed when the policy is created and reads do not extend it: FiveMinutes
		/// (300) gives now plus 300 seconds.
		/// </summary>
		public static CacheItemPolicy GetCacheItemPolicy(CachingDurations cachingDuration = CachingDurations.OneHour)
		{
			return new CacheItemPolicy
			{
				AbsoluteExpiration = DateTimeOffset.Now.AddSeconds((int)cachingDuration)
			};
		}

		public static TResult EnforceCacheItem<TResult>(string cacheKey, Func<TResult> retrieveMethod, CachingDurations cachingDuration = CachingDurations.OneHour, bool forceReload = false)
		{
			return GetFromCacheOrInvokeMethod(cacheKey, retrieveMethod, cachingDuration, forceReload);
		}

		/// <summary>
		/// Only cacheKey identifies the entry, so the key must vary with the parameters; calls with
		/// different arguments but the same key get the first cached result.
		/// </summary>
		public static TResult EnforceCacheItem<TParam1, TResult>(string cacheKey, Func<TParam1, TResult> retrieveMethod, TParam1 param1, CachingDurations cachingDuration = CachingDurations.OneHour, bool forceReload = false)
		{
			return GetFromCacheOrInvokeMethod(cacheKey, () => retrieveMethod.Invoke(param1), cachingDuration, forceReload);
		}

		public static TResult EnforceCacheItem<TParam1, TParam2, TResult>(string cacheKey, Func<TParam1, TParam2, TResult> retrieveMethod, TParam1 param1, TParam2 param2, CachingDurations cachingDuration = CachingDurations.OneHour, bool forceReload = false)
		{
			return GetFromCacheOrInvokeMethod(cacheKey, () => retrieveMethod.Invoke(param1, param2), cachingDuration, forceReload);
		}

		public static TResult EnforceCacheItem<TParam1, TParam2, TParam3, TResult>(string cacheKey, Func<TParam1, TParam2, TParam3, TResult> retrieveMethod, TParam1 param1, TParam2 param2, TParam3 param3, CachingDurations cachingDuration = CachingDurations.OneHour, bool forceReload = false)
		{
			return GetFromCacheOrInvokeMethod(cacheKey, () => retrieveMethod.Invoke(param1, param2, param3), cachingDuration, forceReload);
		}

		public static TResult EnforceCacheItem<TParam1, TParam2, TParam3, TParam4, TResult>(string cacheKey, Func<TParam1, TParam2, TParam3, TParam4, TResult> retrieveMethod, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, CachingDurations cachingDuration = CachingDurations.OneHour, bool forceReload = false)
		{
			return GetFromCacheOrInvokeMethod(cacheKey, () => retrieveMethod.Invoke(param1, param2, param3, param4), cachingDuration, forceReload);
		}

		/// <summary>
		/// A missing key is a no-op, and any exception is swallowed, so a failed removal goes
		/// unreported.
		/// </summary>
		public static void ClearCacheItem(string cacheKey)
		{
			try
			{
				ObjectCache memoryCache = MemoryCache.Default;
				lock (CacheLocker)
				{
					if (memoryCache[cacheKey] != null)
					{
						memoryCache.Remove(cacheKey);
					}
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		public static void ClearAllCacheItemsStartingWith(string prefix)
		{
			try
			{
				// Keys are filtered lazily while the cache is enumerated, and each removal goes
				// through ClearCacheItem and its lock; an exception from the enumeration ends the
				// loop silently.
				foreach (var key in MemoryCache.Default.Where(kvp => kvp.Key.StartsWith(prefix)).Select(kvp => kvp.Key))
				{
					ClearCacheItem(key);
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		[Obsolete("Prefer using method EnforceCacheItem instead of SetCacheItem", false)]
		public static void SetCacheItem<T>(string cacheKey, T objectToCache, CachingDurations cachingDuration = CachingDurations.OneHour) where T : class
		{
			try
			{
				ObjectCache memoryCache = MemoryCache.Default;
				var policy = GetCacheItemPolicy(cachingDuration);
				lock (CacheLocker)
				{
					// Set overwrites any existing entry; a null objectToCache makes Set throw, and
					// the catch leaves the cache unchanged.
					memoryCache.Set(cacheKey, objectToCache, policy);
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		public static CacheGetResult<T> GetCacheItem<T>(string cacheKey) where T : class
		{
			try
			{
				ObjectCache memoryCache = MemoryCache.Default;
				lock (CacheLocker)
				{
					var cachedItem = memoryCache[cacheKey];

					// Unless T is object, the null sentinel or a value of another type becomes a
					// null item through as T; any exception yields the empty result.
					return cachedItem != null ? new CacheGetResult<T>(cachedItem as T, cacheKey) : new CacheGetResult<T>();
				}
			}
			catch (Exception)
			{
				return new CacheGetResult<T>();
			}
		}

		private static TResult GetFromCacheOrInvokeMethod<TResult>(string cacheKey, Func<TResult> retrieveMethod, CachingDurations cachingDuration, bool forceReload)
		{
			try
			{
				ObjectCache memoryCache = MemoryCache.Default;
				// forceReload skips the read, then invokes the delegate and overwrites the entry.
				if (memoryCache.Contains(cacheKey) && !forceReload)
				{
					var cacheItem = memoryCache[cacheKey];
					if (NullValue.Equals(cacheItem))
					{
						return default;
					}
					// A value of another type under this key, for example one stored by
					// SetCacheItem, throws InvalidCastException here, and the catch rethrows it.
					return (TResult)cacheItem;
				}

				// The policy is built before the invoke, so the lifetime counts from the start of
				// the call: a 10-second retrieve with OneMinute leaves about 50 seconds in the
				// cache.
				var policy = GetCacheItemPolicy(cachingDuration);
				var value = retrieveMethod.Invoke();

				// Never true for non-nullable value types, so only reference or nullable results
				// take the sentinel path.
				if (value == null)
				{
					lock (CacheLocker)
					{
						memoryCache.Set(cacheKey, NullValue, policy);
					}
					return default;
				}
				lock (CacheLocker)
				{
					memoryCache.Set(cacheKey, value, policy);
				}
				return value;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
