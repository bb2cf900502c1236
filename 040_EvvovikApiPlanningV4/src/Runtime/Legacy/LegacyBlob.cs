/*
 * Wraps a legacy metadata blob. Its name is copied at construction, and its raw content is
 * returned as a Stream on request. The stream is read from the wrapped blob on each call rather
 * than cached here.
 */
using System.IO;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
    public class LegacyBlob
    {
        private readonly LegacyMetadataBLOB _legacyMetadataBlob;

        internal LegacyBlob(LegacyMetadataBLOB legacyMetadataBlob)
        {
            _legacyMetadataBlob = legacyMetadataBlob;
            Name = legacyMetadataBlob.Name;
        }

        public string Name { get; private set; }

        public Stream GetBlobStream()
        {
            return (Stream)_legacyMetadataBlob.RawBlob;
        }
    }
}
