using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Shell.Settings
{
    /// <summary>
    /// Items kept by key in the order they were created; asking for a key that is taken returns
    /// the item there.
    /// </summary>
    internal class KeyedRegistry<T> where T : class
    {
        private readonly object _sync = new object();
        private readonly List<KeyValuePair<string, T>> _items = new List<KeyValuePair<string, T>>();

        public IReadOnlyList<T> Items
        {
            get
            {
                lock (_sync)
                {
                    return _items.Select(item => item.Value).ToList();
                }
            }
        }

        /// <summary>
        /// The item under the key, created by the factory if there is none; created tells which.
        /// </summary>
        public T GetOrAdd(string key, Func<T> create, out bool created)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (_sync)
            {
                var existing = Get(key);
                created = existing == null;
                if (!created)
                {
                    return existing;
                }

                var item = create();
                _items.Add(new KeyValuePair<string, T>(key, item));
                return item;
            }
        }

        /// <summary>
        /// The item under the key, or null.
        /// </summary>
        public T Get(string key)
        {
            lock (_sync)
            {
                return _items.FirstOrDefault(item => item.Key == key).Value;
            }
        }
    }
}
