using System;
using System.Globalization;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// The names of an extension's media type in one culture.
    /// </summary>
    public sealed class MediaDescriptorLocalizationConfiguration
    {
        public MediaDescriptorLocalizationConfiguration(CultureInfo culture, string shortName, string verboseName)
        {
            Culture = culture ?? throw new ArgumentNullException(nameof(culture));
            ShortName = shortName;
            VerboseName = verboseName;
        }

        public CultureInfo Culture { get; }

        public string ShortName { get; }

        public string VerboseName { get; }
    }
}
