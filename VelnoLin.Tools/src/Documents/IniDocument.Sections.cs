using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Documents
{
    public partial class IniDocument
    {
        /// <summary>The names of all sections in file order.</summary>
        public string[] SectionNames => GetSectionNames();

        /// <summary>
        /// Replaces all entries of <paramref name="section"/> (adding the section when missing) with the
        /// "key=value" lines of <paramref name="value"/>, the form <see cref="ReadCompleteSection"/> gives.
        /// Lines are split at the first '=' and trimmed; lines without '=' are skipped, as when a file is read.
        /// </summary>
        public void WriteCompleteSection(string section, string value)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            var iniSection = FindSection(section);
            if (iniSection == null)
            {
                iniSection = new IniSection(section);
                _sections.Add(iniSection);
            }

            iniSection.ClearEntries();
            foreach (var line in (value ?? string.Empty).Split(new[] { "\r\n", "\n", "\0" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = line.IndexOf('=');
                if (separator < 0)
                {
                    continue;
                }

                iniSection.AddEntry(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
            }
        }
    }

    public partial class IniSection
    {
        internal void ClearEntries()
        {
            _entries.Clear();
        }
    }
}
