using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Holds the legacy metadata composites and properties of a volume.
    /// </summary>
    public class LegacyMetadataVolume
    {
        #region Content

        /// <summary>
        /// No initializer, so all three lists are null until a caller assigns them; readers must
        /// check for null before enumerating.
        /// </summary>
        private List<LegacyMetadataComposite> composites;
        private List<LegacyMetadataProperty> mediaProperties;
        private List<LegacyMetadataProperty> properties;

        /// <summary>
        /// Gets or sets the composites.
        /// </summary>
        public List<LegacyMetadataComposite> Cs
        {
            get => composites;
            // Stores the caller's list reference without copying or checking for null, so later
            // changes through either reference are visible to both.
            set => composites = value;
        }
        /// <summary>
        /// Gets or sets the media properties.
        /// </summary>
        public List<LegacyMetadataProperty> CnProps
        {
            get => mediaProperties;
            // Same rule as Cs: the list is shared with the caller, and null is accepted.
            set => mediaProperties = value;
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public List<LegacyMetadataProperty> Props { get => properties; set => properties = value; }

        #endregion
    }
}
