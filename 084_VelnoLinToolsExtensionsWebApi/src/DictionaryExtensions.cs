using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>Defines additional extension methods on <see cref="IDictionary{TKey,TValue}"/>s.</summary>
    public static class DictionaryExtensions
    {
        /// <summary>Adds the specified key and value to the dictionary only if the specified <see cref="String"/> value is not <see langword="null"/> or white space.</summary>
        /// <param name="dictionary">The <see cref="IDictionary{TKey,TValue}"/> to add the entry to.</param>
        /// <param name="key">The key object that uniquely identifies the new entry.</param>
        /// <param name="value">The string value to check and possibly add to the dictionary.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dictionary"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An entry with the same <paramref name="key"/> already exists in the dictionary.</exception>
        public static void AddIfNotNullOrWhitespace(this IDictionary<string, string> dictionary, string key, string value)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            // Null, empty and whitespace-only values are skipped silently; a duplicate key still
            // throws when the value is non-blank.
            if (!String.IsNullOrWhiteSpace(value))
            {
                // The key is not checked here, so a null key fails inside the dictionary's own
                // Add.
                dictionary.Add(key, value);
            }
        }
    }
}
