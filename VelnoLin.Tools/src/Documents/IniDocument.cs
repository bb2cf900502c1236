using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VelnoLin.Tools.Documents
{
    /// <summary>
    /// An INI file read into sections of key=value entries.
    /// Parsing rules: each line is trimmed; empty lines and lines starting with ';' or '#' are
    /// comments; "[name]" opens a section; "key=value" is split at the first '=', key and value
    /// trimmed; lines before the first section and lines without '=' are skipped. Section and key
    /// names are compared without regard to case; a section given twice is merged into the first.
    /// </summary>
    public partial class IniDocument
    {
        private readonly List<IniSection> _sections = new List<IniSection>();

        /// <summary>
        /// Reads the file at <paramref name="path"/>, replacing what the document held. Text with a
        /// byte order mark is read in that encoding, other text in the system's ANSI code page, as
        /// the Windows tools write it.
        /// </summary>
        public void Load(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            using (var reader = new StreamReader(path, Encoding.Default, true))
            {
                Load(reader);
            }
        }

        private void Load(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            _sections.Clear();
            IniSection currentSection = null;

            string rawLine;
            while ((rawLine = reader.ReadLine()) != null)
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }

                if (line[0] == '[')
                {
                    var closing = line.IndexOf(']');
                    if (closing < 0)
                    {
                        // A broken header opens no section; its entries must not land in the previous one.
                        currentSection = null;
                        continue;
                    }

                    var sectionName = line.Substring(1, closing - 1).Trim();
                    currentSection = FindSection(sectionName);
                    if (currentSection == null)
                    {
                        currentSection = new IniSection(sectionName);
                        _sections.Add(currentSection);
                    }

                    continue;
                }

                var separator = line.IndexOf('=');
                if (currentSection == null || separator <= 0)
                {
                    continue;
                }

                currentSection.AddEntry(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
            }
        }

        /// <summary>The section named <paramref name="name"/> (any case), or null when there is none.</summary>
        public IniSection FindSection(string name)
        {
            foreach (var section in _sections)
            {
                if (string.Equals(section.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return section;
                }
            }

            return null;
        }
    }
}
