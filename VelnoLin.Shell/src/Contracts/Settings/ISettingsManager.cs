using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Keeps the settings sections that modules create.
    /// </summary>
    public interface ISettingsManager
    {
        IEnumerable<ISection> Sections { get; }

        /// <summary>
        /// Raised after a new section was created.
        /// </summary>
        event EventHandler<SectionEventArgs> SectionRegistered;

        /// <summary>
        /// Creates the section, or returns the one already created under the key.
        /// </summary>
        ISection CreateSection(string key, string displayName, string title, Uri iconUri, int orderHint);

        /// <summary>
        /// The section created under the key, or null.
        /// </summary>
        ISection GetSection(string key);
    }
}
