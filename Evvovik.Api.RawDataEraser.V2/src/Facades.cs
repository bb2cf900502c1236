using System;
using System.Collections.Generic;
using System.IO;

namespace Evvovik.Api.RawDataEraser.V2
{
    /// <summary>
    /// The patients known to the host.
    /// </summary>
    public interface IPatientManagerFacade
    {
        IEnumerable<Guid> GetPatientGuids();
    }

    /// <summary>
    /// Finds the metadata namespaces by name.
    /// </summary>
    public interface INamespaceLocatorFacade
    {
        INamespaceFacade GetNamespaceFor(string name);
    }

    /// <summary>
    /// Typed metadata of one namespace, stored per target type <c>T</c> and target guid.
    /// </summary>
    public interface INamespaceFacade
    {
        /// <summary>
        /// The metadata stored for the target, or null when there is none.
        /// </summary>
        TTypedMetadata TryLoadMetadataFor<T, TTypedMetadata>(Guid targetGuid)
            where T : class
            where TTypedMetadata : class, new();

        void StoreMetadataFor<T, TTypedMetadata>(Guid targetGuid, TTypedMetadata metadata)
            where T : class
            where TTypedMetadata : class, new();
    }

    /// <summary>
    /// Raw metadata streams stored under an anchor guid, a namespace and a path.
    /// </summary>
    public interface IMetadataFacade
    {
        /// <summary>
        /// The stored stream, or null when there is none; the caller disposes it.
        /// </summary>
        Stream TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath);

        void SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath, Stream stream);

        bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath);

        void DeleteMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath);
    }
}
