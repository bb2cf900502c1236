using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VelnoLin.Tools.Documents
{
    /// <summary>
    /// Reading single values and whole sections, changing values and sections, and writing the document back.
    /// </summary>
    public partial class IniDocument
    {
        private IniSectionCollection _sectionCollection;

        /// <summary>The sections in file order; the indexer gives null for a name the document lacks.</summary>
        public IniSectionCollection Sections => _sectionCollection ?? (_sectionCollection = new IniSectionCollection(_sections));

        /// <summary>Same as <see cref="Load(string)"/>.</summary>
        public void LoadFromFile(string path)
        {
            Load(path);
        }

        /// <summary>Reads the document from <paramref name="stream"/> (byte order mark or ANSI code page, as <see cref="Load(string)"/>).</summary>
        public void Load(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var reader = new StreamReader(stream, Encoding.Default, true, 1024, true))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Writes all sections to <paramref name="path"/> as "[name]" followed by its "key=value" lines, in the
        /// system's ANSI code page as <see cref="Load(string)"/> reads it.
        /// </summary>
        public void Save(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            using (var writer = new StreamWriter(path, false, Encoding.Default))
            {
                for (var index = 0; index < _sections.Count; index++)
                {
                    if (index > 0)
                    {
                        writer.WriteLine();
                    }

                    writer.WriteLine($"[{_sections[index].Name}]");
                    foreach (var entry in _sections[index].Entries)
                    {
                        writer.WriteLine($"{entry.Key}={entry.Value}");
                    }
                }
            }
        }

        /// <summary>Same as <see cref="Save(string)"/>.</summary>
        public void SaveToFile(string path)
        {
            Save(path);
        }

        /// <summary>Same as <see cref="Save(string)"/>.</summary>
        public void Store(string path)
        {
            Save(path);
        }

        /// <summary>The value of <paramref name="key"/> in <paramref name="section"/>; throws when either is missing.</summary>
        public string ReadSingleValue(string section, string key)
        {
            var iniSection = FindSection(section) ?? throw new KeyNotFoundException($"The ini document has no section [{section}].");
            return iniSection.GetValue(key) ?? throw new KeyNotFoundException($"The ini section [{section}] has no key '{key}'.");
        }

        /// <summary>The value of <paramref name="key"/> in <paramref name="section"/>, or <paramref name="defaultValue"/> when either is missing.</summary>
        public string ReadSingleValueWithDefault(string section, string key, string defaultValue)
        {
            return FindSection(section)?.GetValue(key) ?? defaultValue;
        }

        /// <summary>
        /// The entries of <paramref name="section"/> as "key=value" lines, each ended by a line feed; throws when the
        /// section is missing.
        /// </summary>
        public string ReadCompleteSection(string section)
        {
            var iniSection = FindSection(section) ?? throw new KeyNotFoundException($"The ini document has no section [{section}].");
            var builder = new StringBuilder();
            foreach (var entry in iniSection.Entries)
            {
                builder.Append(entry.Key).Append('=').Append(entry.Value).Append('\n');
            }

            return builder.ToString();
        }

        /// <summary>Sets <paramref name="key"/> in <paramref name="section"/>, adding the section or key when missing.</summary>
        public void WriteSingleValue(string section, string key, string value)
        {
            var iniSection = FindSection(section);
            if (iniSection == null)
            {
                iniSection = new IniSection(section);
                _sections.Add(iniSection);
            }

            iniSection[key] = value;
        }

        /// <summary>The names of all sections in file order.</summary>
        public string[] GetSectionNames()
        {
            return _sections.Select(s => s.Name).ToArray();
        }

        /// <summary>Removes <paramref name="section"/> with all its entries; false when there was none.</summary>
        public bool RemoveCompleteSection(string section)
        {
            var iniSection = FindSection(section);
            return iniSection != null && _sections.Remove(iniSection);
        }
    }

    /// <summary>
    /// The sections of an <see cref="IniDocument"/>, looked up by name without regard to case.
    /// </summary>
    public class IniSectionCollection : IEnumerable<IniSection>
    {
        private readonly List<IniSection> _sections;

        internal IniSectionCollection(List<IniSection> sections)
        {
            _sections = sections;
        }

        /// <summary>The section named <paramref name="name"/>, or null.</summary>
        public IniSection this[string name] => _sections.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public int Count => _sections.Count;

        /// <summary>Adds <paramref name="section"/>; a section of that name must not be there yet.</summary>
        public void Add(IniSection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            if (this[section.Name] != null)
            {
                throw new ArgumentException($"The ini document already has a section [{section.Name}].", nameof(section));
            }

            _sections.Add(section);
        }

        public IEnumerator<IniSection> GetEnumerator() => _sections.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class IniSection
    {
        /// <summary>The entries in file order.</summary>
        public IEnumerable<KeyValuePair<string, string>> Entries => _entries;

        /// <summary>
        /// The value of <paramref name="key"/> (null when missing); setting replaces the first entry of that key or adds one.
        /// </summary>
        public string this[string key]
        {
            get => GetValue(key);
            set
            {
                for (var index = 0; index < _entries.Count; index++)
                {
                    if (string.Equals(_entries[index].Key, key, StringComparison.OrdinalIgnoreCase))
                    {
                        _entries[index] = new KeyValuePair<string, string>(_entries[index].Key, value);
                        return;
                    }
                }

                _entries.Add(new KeyValuePair<string, string>(key, value));
            }
        }
    }

    /// <summary>
    /// Reading an <see cref="IniDocument"/> from a stream.
    /// </summary>
    public static class IniDocumentStreamExtensions
    {
        /// <summary>Reads the INI text of <paramref name="stream"/> into a new document; the stream stays open.</summary>
        public static IniDocument LoadIniDocument(this Stream stream)
        {
            var document = new IniDocument();
            document.Load(stream);
            return document;
        }
    }
}
