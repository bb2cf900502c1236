/*
 * Holds a list of LegacyMetadataProperty items, created empty by the constructor but replaceable,
 * or settable to null, through the public Props setter.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataCadCamCase
    {
        private List<LegacyMetadataProperty> _props;

        /// <summary>
        /// Constructor
        /// </summary>
        public LegacyMetadataCadCamCase()
        {
            Props = new List<LegacyMetadataProperty>();
        }

        /// <summary>
        /// List of properties
        /// </summary>
        public List<LegacyMetadataProperty> Props
        {
            get { return _props; }
            set { _props = value; }
        }
    }
}
