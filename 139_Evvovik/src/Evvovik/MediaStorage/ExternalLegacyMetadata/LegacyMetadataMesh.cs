/*
 * Holds two separate lists of legacy key/value properties, CnProps and CsProps.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataMesh
    {
        public LegacyMetadataMesh()
        {
            // Both lists start empty, so a new instance can be appended to directly.
            CnProps = new List<LegacyMetadataProperty>();
            CsProps = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> CnProps { get; set; }

        public List<LegacyMetadataProperty> CsProps { get; set; }
    }
}
