using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>The value stored for <paramref name="key"/>, null if there is none (or the key is null).</summary>
        public static TValue TryGetNullableValue<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
        {
            if (dictionary == null || key == null)
                return null;
            return dictionary.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>As above for an optional key: no key gives null.</summary>
        public static TValue TryGetNullableValue<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey? key) where TKey : struct where TValue : class
        {
            return key.HasValue ? dictionary.TryGetNullableValue(key.Value) : null;
        }
    }
}
