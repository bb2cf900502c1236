using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// The anatomic regions (tooth numbers, jaw regions) a medium, order or finding refers to, by
    /// name, in the order added. Blank names and repeats are not stored. The stored text form is
    /// the names separated by commas; reading also accepts semicolons and white space.
    /// </summary>
    public class ClassicRegionCollection : IEnumerable<string>
    {
        private static readonly char[] Separators = { ',', ';', ' ', '\t', '\r', '\n' };

        private readonly List<string> _regions = new List<string>();

        public ClassicRegionCollection()
        {
        }

        public ClassicRegionCollection(IEnumerable<string> regions)
        {
            AddRange(regions);
        }

        public int Count => _regions.Count;

        public string this[int index] => _regions[index];

        /// <summary>
        /// Adds region unless it is blank or already held; returns whether it was added.
        /// </summary>
        public bool Add(string region)
        {
            if (string.IsNullOrWhiteSpace(region))
                return false;

            string trimmed = region.Trim();
            if (_regions.Contains(trimmed, StringComparer.Ordinal))
                return false;

            _regions.Add(trimmed);
            return true;
        }

        public void AddRange(IEnumerable<string> regions)
        {
            if (regions == null)
                return;

            foreach (string region in regions)
                Add(region);
        }

        public bool Remove(string region) => region != null && _regions.Remove(region.Trim());

        public bool Contains(string region) => region != null && _regions.Contains(region.Trim(), StringComparer.Ordinal);

        public void Clear() => _regions.Clear();

        /// <summary>The stored text form: the names separated by commas.</summary>
        public string Serialize() => string.Join(",", _regions);

        public override string ToString() => Serialize();

        /// <summary>
        /// A collection of the given names; null gives an empty collection.
        /// </summary>
        public static ClassicRegionCollection SafeBuild(IEnumerable<string> regions) => new ClassicRegionCollection(regions);

        /// <summary>
        /// Reads the text form; null or blank text gives an empty collection, never an exception.
        /// </summary>
        public static ClassicRegionCollection SafeDeserialize(string serialized)
        {
            if (string.IsNullOrWhiteSpace(serialized))
                return new ClassicRegionCollection();

            return new ClassicRegionCollection(serialized.Split(Separators, StringSplitOptions.RemoveEmptyEntries));
        }

        public IEnumerator<string> GetEnumerator() => _regions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
