using System;
using System.Threading;
using VelnoLin.Fundamentals.CachingBehavior;
using Xunit;

namespace Logging.Tests
{
    public class CachingHelperTests
    {
        /// <summary>
        /// The helper's cache is static and outlives a single test. A fresh key keeps each test
        /// from seeing another test's value.
        /// </summary>
        private static string NewKey() => "CachingHelperTests-" + Guid.NewGuid().ToString("N");

        [Fact]
        public void CachedValueIsReturnedWithoutRetrievingItAgain()
        {
            var key = NewKey();
            var calls = 0;
            // The counter shows which retrieval produced a value: "value 1" comes from the first
            // call, "value 2" from the second.
            Func<string> retrieve = () => "value " + ++calls;

            var first = CachingHelper.EnforceCacheItem(key, retrieve);
            var second = CachingHelper.EnforceCacheItem(key, retrieve);

            Assert.Equal("value 1", first);
            Assert.Equal("value 1", second);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ForceReloadRetrievesAndReplacesTheCachedValue()
        {
            var key = NewKey();
            var calls = 0;
            Func<string> retrieve = () => "value " + ++calls;
            CachingHelper.EnforceCacheItem(key, retrieve);

            // forceReload retrieves even though a value is cached, and later reads without it
            // return the new value.
            var reloaded = CachingHelper.EnforceCacheItem(key, retrieve, forceReload: true);

            Assert.Equal("value 2", reloaded);
            Assert.Equal("value 2", CachingHelper.EnforceCacheItem(key, retrieve));
        }

        [Fact]
        public void NullResultIsCachedToo()
        {
            var key = NewKey();
            var calls = 0;
            // A null result is stored as an entry rather than treated as a miss, so retrieve runs
            // only once.
            Func<string> retrieve = () => { calls++; return null; };

            Assert.Null(CachingHelper.EnforceCacheItem(key, retrieve));
            Assert.Null(CachingHelper.EnforceCacheItem(key, retrieve));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void NullResultOfANullableValueTypeIsCachedToo()
        {
            var key = NewKey();
            var calls = 0;
            // The same rule holds for a nullable value type that returns null.
            Func<int?> retrieve = () => { calls++; return null; };

            Assert.Null(CachingHelper.EnforceCacheItem(key, retrieve));
            Assert.Null(CachingHelper.EnforceCacheItem(key, retrieve));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ExpiredValueIsNotReturned()
        {
            // A duration is a number of seconds from the time of the store, e.g. OneMinute is 60.
            var before = DateTimeOffset.Now;
            var policy = CachingHelper.GetCacheItemPolicy(CachingDurations.OneMinute);
            Assert.InRange(policy.AbsoluteExpiration, before.AddSeconds(60), DateTimeOffset.Now.AddSeconds(60));

            // The same rule with a one-second duration, so the expiry is seen without waiting a minute.
            var key = NewKey();
#pragma warning disable 618
            CachingHelper.SetCacheItem(key, "short lived", (CachingDurations)1);
#pragma warning restore 618
            // ContainsData tells a stored entry apart from a missing one, even when the stored
            // value is null.
            Assert.True(CachingHelper.GetCacheItem<string>(key).ContainsData);

            // Two seconds leave a margin over the one-second lifetime.
            Thread.Sleep(TimeSpan.FromSeconds(2));

            var result = CachingHelper.GetCacheItem<string>(key);
            Assert.False(result.ContainsData);
            Assert.Null(result.ResultValue);
        }

        [Fact]
        public void HashedStoreReportsAChangeOnlyWhenTheHashDiffers()
        {
            var cache = new CachingHelper<string>(null);

            Assert.True(cache.SetCacheItem("patients", "hash-a", "list a"));
            // Storing under the hash already held reports no change.
            Assert.False(cache.SetCacheItem("patients", "hash-a", "list a again"));
            Assert.True(cache.SetCacheItem("patients", "hash-b", "list b"));
            Assert.Equal("list b", cache.GetCacheItem<string>("patients").ResultValue);
        }
    }
}
