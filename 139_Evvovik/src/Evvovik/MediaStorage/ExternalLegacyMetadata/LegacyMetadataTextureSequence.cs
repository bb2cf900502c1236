/*
 * Holds two independent lists of legacy key/value properties, CsProps and CnProps.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataTextureSequence
    {
        public LegacyMetadataTextureSequence()
        {
            // Both lists start empty, so neither is null on a new instance.
            CsProps = new List<LegacyMetadataProperty>();
            CnProps = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> CsProps { get; set; }

        public List<LegacyMetadataProperty> CnProps { get; set; }
    }
}
