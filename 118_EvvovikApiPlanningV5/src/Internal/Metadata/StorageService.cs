/*
 * Persists and reads planning metadata for one anchor image by passing the image's Guid and a
 * fixed namespace string to a key-value store on every call. Loads return whatever the store's
 * TryLoad gives back, while saves and deletes are logged before the store is called. Listing keys
 * uses the external metadata repository rather than the store. That repository reports sub-paths,
 * which are cut down to bare names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using Evvovik.Api.Planning.V5.Runtime.Other;

namespace Evvovik.Api.Planning.V5.Internal.Metadata
{
    /// <summary>
    /// Stores planning metadata per anchor image in a key-value store, always under the fixed
    /// "Evvovik.Api.Planning" namespace, so keys from different images never collide.
    /// </summary>
    internal class StorageService : IStorageService
    {
        private readonly IKeyValueStore _keyValueStore;

        private readonly IExternalMetadataRepository _externalMetadataRepository;

        private readonly ILogger _logger;

        public StorageService(IKeyValueStore keyValueStore, IExternalMetadataRepository externalMetadataRepository, ILoggerService loggerService)
        {
            _keyValueStore = keyValueStore;
            _externalMetadataRepository = externalMetadataRepository;
            // The logger is obtained for this type, so the save and delete messages below are
            // tagged with StorageService as their source.
            _logger = loggerService.GetLogger(typeof(StorageService));
        }

        public Stream TryLoadStream(MediaInfo anchorMedia, string key)
        {
            // No lookup happens here. The Guid, namespace and key are handed straight to the
            // store, so a missing entry yields whatever the store's TryLoad returns.
            return _keyValueStore.TryLoad(anchorMedia.Guid, "Evvovik.Api.Planning", key);
        }

        public T TryLoad<T>(MediaInfo anchorMedia, string key) where T : class, new()
        {
            return _keyValueStore.TryLoad<T>(anchorMedia.Guid, "Evvovik.Api.Planning", key);
        }

        public void SaveStream(MediaInfo anchorMedia, string key, Stream stream)
        {
            _logger.Info($"Saving MetaDataStream {key} for {anchorMedia.Guid}.");
            _keyValueStore.Save(anchorMedia.Guid, "Evvovik.Api.Planning", key, stream);
        }

        public void Save<T>(MediaInfo anchorMedia, string key, T value) where T : class, new()
        {
            _logger.Info($"Saving MetaData {key} for {anchorMedia.Guid}.");
            _keyValueStore.Save(anchorMedia.Guid, "Evvovik.Api.Planning", key, value);
        }

        public void Delete(MediaInfo anchorMedia, string key)
        {
            _logger.Info($"Deleting MetaData {key} for {anchorMedia.Guid}.");
            _keyValueStore.Delete(anchorMedia.Guid, "Evvovik.Api.Planning", key);
        }

        public IEnumerable<string> GetKeysFor(MediaInfo anchorMedia)
        {
            // The repository is asked about this single Guid, wrapped in a one-element array,
            // within the key-value metadata system. Path.GetFileName keeps only the last segment
            // of each sub-path, e.g. "x/y/plan" becomes "plan". ToList runs the query once here
            // rather than on each enumeration of the result.
            return _externalMetadataRepository.FindSubPathsForTargets(anchorMedia.Guid.AsArray(), MetadataSystem.KeyValueStore)
                                              .Select(Path.GetFileName).ToList();
        }
    }
}
