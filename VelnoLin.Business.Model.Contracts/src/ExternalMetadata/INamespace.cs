using System;
using System.Collections.Generic;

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

        /// <summary>
        /// Removes the stored metadata; returns the paths of the files removed (none if there was none).
        /// </summary>
        IEnumerable<string> DeleteMetadataFor(Guid targetGuid, Type targetType, Type metadataType);
    }

    /// <summary>
    /// Hands out the namespaces of the external metadata store by name.
    /// </summary>
    public interface INamespaceRepository : INamespaceLocator
    {
        new INamespace GetNamespaceFor(string name);

        /// <summary>
        /// Removes all metadata stored for the target object in every namespace below the given
        /// media share root; returns the paths of the files removed.
        /// </summary>
        IEnumerable<string> DeleteMetadata(Guid targetGuid, string pdataPath);
    }

    /// <summary>
    /// Finds the namespaces of the external metadata store by name.
    /// </summary>
    public interface INamespaceLocator
    {
        INamespace GetNamespaceFor(string name);
    }
}
