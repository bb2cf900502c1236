/*
 * Guards metadata access in the key-value store: each public call checks its anchor GUID,
 * namespace and path, then forwards to the store with the same three keys. HasMetadata is built on
 * TryLoadMetadata and treats a non-null stream as present.
 */
namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    using System;
    using System.IO;
    using Evvovik.Api.RawDataEraser.V2;
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;

    internal class MetadataFacade : IMetadataFacade
    {
        private readonly IKeyValueStore _keyValueStore;

        public MetadataFacade(IKeyValueStore keyValueStore)
        {
            _keyValueStore = keyValueStore;
        }

        /// <summary>
        /// HasMetadata disposes this result itself, so a stream returned here is the caller's to
        /// dispose.
        /// </summary>
        public Stream TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            Assert(anchorGuid, metadataNamespace, metadataPath);
            return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath);
        }

        public void SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath, Stream stream)
        {
            Assert(anchorGuid, metadataNamespace, metadataPath);
            _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath, stream);
        }

        public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            Assert(anchorGuid, metadataNamespace, metadataPath);
            // Loading the stream is the only presence check. The stream is disposed at once so
            // only the answer leaves this method, and a null result means absent.
            var metadataStream = TryLoadMetadata(anchorGuid, metadataNamespace, metadataPath);
            if (metadataStream != null)
            {
                metadataStream.Dispose();
                return true;
            }

            return false;
        }

        public void DeleteMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            Assert(anchorGuid, metadataNamespace, metadataPath);
            _keyValueStore.Delete(anchorGuid, metadataNamespace, metadataPath);
        }
        
        /// <summary>
        /// Rejects Guid.Empty, and null, empty or whitespace-only strings, with a plain Exception
        /// before the store is touched; for example, a path of " " throws.
        /// </summary>
        private static void Assert(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            if (anchorGuid.Equals(Guid.Empty))
                throw new Exception("anchorGuid must not be empty.");
            if (string.IsNullOrWhiteSpace(metadataNamespace))
                throw new Exception("metadataNamespace is not given.");
            if (string.IsNullOrWhiteSpace(metadataPath))
                throw new Exception("metadataPath is not given.");
        }
    }
}
