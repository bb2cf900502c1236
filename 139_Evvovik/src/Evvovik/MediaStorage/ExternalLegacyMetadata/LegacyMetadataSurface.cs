/*
 * Holds one property list, which has no initializer and stays null until assigned.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataSurface
    {
        public List<LegacyMetadataProperty> Props { get; set; }
    }
}
