/*
 * Groups its own legacy properties with lists of LegacyMetadataComponent and
 * LegacyMetadataComposite entries.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    [ContainsSerializableStreams]
    public class LegacyMetadataScan
    {
        public LegacyMetadataScan()
        {
            // All three lists start empty, so callers can add to any of them straight away.
            Props = new List<LegacyMetadataProperty>();
            Cn = new List<LegacyMetadataComponent>();
            Cs = new List<LegacyMetadataComposite>();
        }

        public List<LegacyMetadataComposite> Cs { get; set; }

        public List<LegacyMetadataComponent> Cn { get; set; }

        public List<LegacyMetadataProperty> Props { get; set; }
    }
}
