/*
 * Wraps a single list of legacy key/value properties.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    [ContainsSerializableStreams]
    public class LegacyMetadataRasterImage
    {
        public LegacyMetadataRasterImage()
        {
            // Starts empty so properties can be added at once; the setter may still replace it.
            Properties = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> Properties { get; set; }
    }
}
