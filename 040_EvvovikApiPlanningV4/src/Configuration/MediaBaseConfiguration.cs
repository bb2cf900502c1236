using System;
using Evvovik.Api.Planning.V4.MediaModelTypes;
using Evvovik.Api.Planning.V4.Runtime.AggregationContexts;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// How the media of an extension's media type are stored and loaded: the payload type, the file extension its
    /// data is stored with, and the factory that makes the payload when a medium is loaded.
    /// </summary>
    public sealed class MediaBaseConfiguration
    {
        public MediaBaseConfiguration(Type payloadType, string storageFileExtension, Func<IMediaContext, MediaInfo, object> modelFactory)
        {
            if (string.IsNullOrWhiteSpace(storageFileExtension))
                throw new ArgumentException("The storage file extension must not be empty.", nameof(storageFileExtension));

            PayloadType = payloadType ?? throw new ArgumentNullException(nameof(payloadType));
            StorageFileExtension = storageFileExtension;
            ModelFactory = modelFactory ?? throw new ArgumentNullException(nameof(modelFactory));
        }

        public Type PayloadType { get; }

        public string StorageFileExtension { get; }

        /// <summary>
        /// Makes the payload of a medium being loaded; must not return null.
        /// </summary>
        public Func<IMediaContext, MediaInfo, object> ModelFactory { get; }
    }
}
