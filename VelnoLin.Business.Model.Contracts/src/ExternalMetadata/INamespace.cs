using System;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// A named area of the external metadata store. Metadata is kept per target object (its Guid),
    /// per type of the target and per type of the metadata.
    /// </summary>
    public interface INamespace
    {
        string Name { get; }

        void StoreMetadataFor(object metadata, Type targetType, Guid targetGuid);

        /// <summary>
        /// The stored metadata; throws if there is none.
        /// </summary>
        object LoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        /// <summary>
        /// The stored metadata, or null.
        /// </summary>
        object TryLoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        bool HasMetadataFor(Guid targetGuid, Type targetType, Type metadataType);

        bool HasMetadataFor<TTarget, TMetadata>(Guid targetGuid);

        void DeleteMetadataFor(Guid targetGuid, Type targetType, Type metadataType);
    }

    /// <summary>
    /// Hands out the namespaces of the external metadata store by name.
    /// </summary>
    public interface INamespaceRepository
    {
        INamespace GetNamespaceFor(string name);
    }

    /// <summary>
    /// Finds the namespaces of the external metadata store by name.
    /// </summary>
    public interface INamespaceLocator
    {
        INamespace GetNamespaceFor(string name);
    }
}
