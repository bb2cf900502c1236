using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// The media descriptor of an extension's media type: its logical name (which ties stored media to the type),
    /// its localized names and its icon.
    /// </summary>
    public sealed class MediaDescriptorConfiguration
    {
        /// <param name="logicalName">The unique logical name of the media type.</param>
        /// <param name="descriptorLocalizations">The names per culture.</param>
        /// <param name="iconResourceKey">An absolute (pack) URI of the icon, or null for none.</param>
        public MediaDescriptorConfiguration(string logicalName, IEnumerable<MediaDescriptorLocalizationConfiguration> descriptorLocalizations, string iconResourceKey = null)
        {
            if (string.IsNullOrWhiteSpace(logicalName))
                throw new ArgumentException("The logical name must not be empty.", nameof(logicalName));

            LogicalName = logicalName;
            DescriptorLocalizations = (descriptorLocalizations ?? Enumerable.Empty<MediaDescriptorLocalizationConfiguration>()).ToList();
            IconResourceKey = iconResourceKey;
        }

        public string LogicalName { get; }

        public IReadOnlyList<MediaDescriptorLocalizationConfiguration> DescriptorLocalizations { get; }

        public string IconResourceKey { get; }
    }
}
