/*
 * Carries a single extension string for legacy media metadata.
 */
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    [ContainsSerializableStreams]
    public class LegacyMetadataMediaBase
    {
        public LegacyMetadataMediaBase()
        {
            // Empty, not null, until a caller assigns it.
            ExtensionString = string.Empty;
        }

        public string ExtensionString { get; set; }
    }
}
