using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Documents
{
    /// <summary>
    /// One [section] of an <see cref="IniDocument"/>: its keys and values in file order. Key names
    /// are compared without regard to case, as Windows' profile functions do.
    /// </summary>
    public partial class IniSection
    {
        private readonly List<KeyValuePair<string, string>> _entries = new List<KeyValuePair<string, string>>();

        public IniSection(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }

        /// <summary>
        /// The value of <paramref name="key"/>, or null when the section has no such key. When a
        /// key is given more than once, the first entry counts.
        /// </summary>
        public string GetValue(string key)
        {
            foreach (var entry in _entries)
            {
                if (string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Value;
                }
            }

            return null;
        }

        internal void AddEntry(string key, string value)
        {
            _entries.Add(new KeyValuePair<string, string>(key, value));
        }
    }
}
