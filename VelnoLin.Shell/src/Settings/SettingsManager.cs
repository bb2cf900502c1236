using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Settings;

namespace VelnoLin.Shell.Settings
{
    /// <summary>
    /// Keeps the settings sections by key. Modules that create the same section share it.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private readonly KeyedRegistry<ISection> _sections = new KeyedRegistry<ISection>();

        public event EventHandler<SectionEventArgs> SectionRegistered;

        public IEnumerable<ISection> Sections => _sections.Items;

        public ISection CreateSection(string key, string displayName, string title, Uri iconUri, int orderHint)
        {
            // A null key is rejected before the registry is touched.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Only the first call for a key builds a section. Later calls with the same key get
            // that section, and their display name, title, icon and order are not used.
            var section = _sections.GetOrAdd(key, () => new Section(key, displayName, title, iconUri, orderHint), out var created);
            // Raised once per key, only when this call created the section.
            if (created)
            {
                SectionRegistered?.Invoke(this, new SectionEventArgs(section));
            }

            return section;
        }

        public ISection GetSection(string key)
        {
            return _sections.Get(key);
        }
    }
}
