using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// An extension's section in the program's settings, with its categories.
    /// </summary>
    public sealed class SettingsSectionConfiguration
    {
        /// <param name="key">The unique key of the section.</param>
        /// <param name="displayName">The title of the section.</param>
        /// <param name="iconResourceKey">An absolute (pack) URI of the section icon.</param>
        /// <param name="orderHint">The position of the section among the others.</param>
        /// <param name="categories">The categories of the section.</param>
        public SettingsSectionConfiguration(Guid key, string displayName, string iconResourceKey, int orderHint, IEnumerable<SettingsCategoryConfiguration> categories)
        {
            Key = key;
            DisplayName = displayName;
            IconResourceKey = iconResourceKey;
            OrderHint = orderHint;
            Categories = (categories ?? Enumerable.Empty<SettingsCategoryConfiguration>()).ToList();
        }

        public Guid Key { get; }

        public string DisplayName { get; }

        public string IconResourceKey { get; }

        public int OrderHint { get; }

        public IReadOnlyList<SettingsCategoryConfiguration> Categories { get; }
    }
}
