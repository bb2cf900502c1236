using System.IO;

namespace Evvovik.Api.Planning.V5.Runtime.Legacy
{
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using Evvovik.MediaStorage.ExternalLegacyMetadata;

    /// <summary>
    /// Binary attachment of a legacy metadata component
    /// </summary>
    public class LegacyBlob
    {
        /// <summary>
        /// Only the name is copied eagerly; the binary content is read from the wrapped blob on
        /// each call.
        /// </summary>
        internal LegacyBlob(LegacyMetadataBLOB that)
        {
            _that = that;
            Name = that.Name;
        }

        /// <summary>
        /// Gets the Name of Blob
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets Blob as a Stream
        /// </summary>
        public Stream GetBlobStream()
        {
            // The raw blob is converted to a plain stream through a cast, so each call goes back
            // to the wrapped blob.
            SerializableStream temp = _that.RawBlob;
            return (Stream)temp;
        }

        private readonly LegacyMetadataBLOB _that;
    }
}
