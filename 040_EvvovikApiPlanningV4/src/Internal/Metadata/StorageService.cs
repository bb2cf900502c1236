using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using Evvovik.Api.Planning.V4.Internal.Framework;
using Evvovik.Api.Planning.V4.MediaModelTypes;
using Evvovik.Api.Planning.V4.Runtime.Other;

namespace Evvovik.Api.Planning.V4.Internal.Metadata
{
    /// <summary>
    /// Used to store anything in OWS metadata key value store
    /// </summary>
    internal class StorageService : IStorageService
    {
        /// <summary>
        /// Every key is scoped under this fixed prefix, so keys cannot collide with other users of
        /// the same key-value store for a media item.
        /// </summary>
        private const string KEY_VALUE_STORE_PREFIX = "Evvovik.Api.Planning";
        /// <summary>
        /// Values are stored against the anchor media guid, so they belong to that media item
        /// rather than to this service.
        /// </summary>
        private readonly IKeyValueStore _keyValueStore;
        /// <summary>
        /// The repository is used only to enumerate keys; all reads, writes and deletes go through
        /// the key-value store.
        /// </summary>
        private readonly IExternalMetadataRepository _externalMetadataRepository;

        /// <summary>
        /// Every method dereferences anchorMedia.Guid, so a null anchor media throws before the
        /// store is called.
        /// </summary>
        public StorageService(IKeyValueStore keyValueStore, IExternalMetadataRepository externalMetadataRepository)
        {
            _keyValueStore = keyValueStore;
            _externalMetadataRepository = externalMetadataRepository;
        }

        /// <summary>
        /// Try to load a metadata stream
        /// </summary>
        /// <param name="anchorMedia">Media to which the metadata will be added</param>
        /// <param name="key">Key of the data collection</param>
        /// <returns>Try value</returns>
        public Stream TryLoadStream(MediaInfo anchorMedia, string key) =>
            _keyValueStore.TryLoad(anchorMedia.Guid, KEY_VALUE_STORE_PREFIX, key);

        /// <summary>
        /// Try to load a serializable object
        /// </summary>
        /// <param name="anchorMedia">Object that should be associated with this key value collection</param>
        /// <param name="key">Key of the data collection</param>
        /// <typeparam name="T">Serializable to load</typeparam>
        /// <returns>Try value</returns>
        public T TryLoad<T>(MediaInfo anchorMedia, string key) where T : class, new() =>
            _keyValueStore.TryLoad<T>(anchorMedia.Guid, KEY_VALUE_STORE_PREFIX, key);

        /// <summary>
        /// Stores a data stream
        /// </summary>
        /// <param name="anchorMedia">Object that should be associated with this key value collection</param>
        /// <param name="key">Key of the data collection</param>
        /// <param name="stream">Data stream to store</param>
        public void SaveStream(MediaInfo anchorMedia, string key, Stream stream) =>
            _keyValueStore.Save(anchorMedia.Guid, KEY_VALUE_STORE_PREFIX, key, stream);

        /// <summary>
        /// Stores a serializable object
        /// </summary>
        /// <param name="anchorMedia">Object that should be associated with this key value collection</param>
        /// <param name="key">Key of the data collection</param>
        /// <param name="value">Value of the data collection</param>
        /// <typeparam name="T">Type of value</typeparam>
        public void Save<T>(MediaInfo anchorMedia, string key, T value) where T : class, new() =>
            _keyValueStore.Save(anchorMedia.Guid, KEY_VALUE_STORE_PREFIX, key, value);

        /// <summary>
        /// Deletes a value from the storage
        /// </summary>
        /// <param name="anchorMedia">Object that should be associated with this key value collection</param>
        /// <param name="key">Key of the data collection</param>
        public void Delete(MediaInfo anchorMedia, string key) =>
            _keyValueStore.Delete(anchorMedia.Guid, KEY_VALUE_STORE_PREFIX, key);

        /// <summary>
        /// Returns all keys that are currently used for the given media.
        /// </summary>
        /// <param name="anchorMedia">Media for which the keys should be read.</param>
        /// <returns>Collection of all keys for the given media.</returns>
        public IEnumerable<string> GetKeysFor(MediaInfo anchorMedia) =>
            _externalMetadataRepository
                .FindSubPathsForTargets(anchorMedia.Guid.AsArray(), MetadataSystem.KeyValueStore)
                .Select(Path.GetFileName)
                .ToList();
    }
}
