using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// The stored form of a mapped object: the identifier and version of the map that wrote it, and
    /// its values by property name. Values may themselves be MetaObjects.
    /// </summary>
    [Serializable]
    public class MetaObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<string, KeyValuePair<string, int>> _valueMaps = new Dictionary<string, KeyValuePair<string, int>>();

        public MetaObject()
        {
        }

        public MetaObject(string mapIdentifier, int version)
        {
            MapIdentifier = mapIdentifier;
            Version = version;
        }

        public string MapIdentifier { get; set; }

        public int Version { get; set; }

        public IEnumerable<string> Keys => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void SetValue<T>(string key, T value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            _values[key] = value;
        }

        /// <summary>
        /// Stores value under key together with the identifier and version of the map (or type) that
        /// describes it, so the stored form says what wrote the value.
        /// </summary>
        public void SetValue<T>(string key, string mapIdentifier, int version, T value)
        {
            SetValue(key, value);
            _valueMaps[key] = new KeyValuePair<string, int>(mapIdentifier, version);
        }

        /// <summary>
        /// The value stored under key, or defaultValue when nothing is stored there.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            return _values.TryGetValue(key, out object value) ? (T)value : defaultValue;
        }
    }
}
