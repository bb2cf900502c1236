using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Defines a loclized information for medias.
    /// </summary>
    public sealed class DescriptorLocalizationConfiguration
    {
        public DescriptorLocalizationConfiguration(System.Globalization.CultureInfo culture, string shortName, string verboseName)
        {
            // Fails with an Exception on a null culture or a null, empty or whitespace name.
            Assertion.NotNull(culture, nameof(culture));
            Assertion.NotNullOrWhiteSpace(shortName, nameof(shortName));
            Assertion.NotNullOrWhiteSpace(verboseName, nameof(verboseName));

            Culture = culture;
            ShortName = shortName;
            VerboseName = verboseName;
        }

        /// <summary>
        /// The target culture where this localization applies to.
        /// </summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Short name of the media that is used in the object browser.
        /// </summary>
        public string ShortName { get; private set; }

        /// <summary>
        /// Long name of the media that is used in the infobox.
        /// </summary>
        public string VerboseName { get; private set; }
    }

    /// <summary>
    /// Defines a media descriptor.
    /// </summary>
    public sealed class MediaDescriptorConfiguration
    {
        public MediaDescriptorConfiguration(string logicalName, MediaCategory mediaCategory, MediaClassification mediaClassification, bool isXray,
            string classicTakeType, string anatomicRegions, string iconResourceKey = null, params DescriptorLocalizationConfiguration[] descriptorLocalizations)
        {
            // Only the logical name is checked, and only for null; an empty string passes.
            Assertion.NotNull(logicalName, nameof(logicalName));

            LogicalName = logicalName;
            MediaCategory = mediaCategory;
            MediaClassification = mediaClassification;
            IsXray = isXray;
            ClassicTakeType = classicTakeType;
            AnatomicRegions = anatomicRegions;
            IconResourceKey = iconResourceKey;
            // An explicit null array becomes an empty array, so DescriptorLocalizations is never
            // null; a passed array is kept, not copied.
            DescriptorLocalizations = descriptorLocalizations ?? new DescriptorLocalizationConfiguration[0];
        }

        /// <summary>
        /// The logical name of the media descriptor.
        /// </summary>
        public string LogicalName { get; private set; }

        /// <summary>
        /// The category of the media.
        /// </summary>
        public MediaCategory MediaCategory { get; private set; }

        /// <summary>
        /// The classification of the media.
        /// </summary>
        public MediaClassification MediaClassification { get; private set; }

        /// <summary>
        /// Indicates whether the media is an X-Ray media.
        /// </summary>
        public bool IsXray { get; private set; }

        /// <summary>
        /// The classic take type of the media.
        /// </summary>
        public string ClassicTakeType { get; private set; }

        /// <summary>
        /// The anatomic regions of the media.
        /// </summary>
        public string AnatomicRegions { get; private set; }

        /// <summary>
        /// The icon resource key of the media.
        /// </summary>
        public string IconResourceKey { get; private set; }

        /// <summary>
        /// The localizations of the media descriptor.
        /// </summary>
        public IReadOnlyCollection<DescriptorLocalizationConfiguration> DescriptorLocalizations { get; private set; }
    }
}
