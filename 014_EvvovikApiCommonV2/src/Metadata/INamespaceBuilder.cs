using System;

namespace Evvovik.Api.Common.V2.Metadata
{
    /// <summary>
    /// An instance can be retrieved via <see cref="INamespaceDefiner.DefineNamespaceFor"/>.
    /// </summary>
    public interface INamespaceBuilder
    {
        /// <summary>
        /// Defines a type of metadata.
        /// </summary>
        /// <typeparam name="TTarget">The target type. E.g. the guid of this type will be retrieved from the metadata methods.</typeparam>
        /// <typeparam name="TTypedMetadata">The type of the metadata.</typeparam>
        /// <param name="targetKey">A key to identify the target types.</param>
        /// <param name="metadataKey">A key to identify the metadata types.</param>
        /// <returns><see cref="INamespaceBuilder"/> to support fluent programming.</returns>
        INamespaceBuilder DefineTypedMetadata<TTarget, TTypedMetadata>(string targetKey, string metadataKey) where TTypedMetadata : new();
        
        /// <summary>
        /// Defines a type of metadata.
        /// </summary>
        /// <param name="targetType">The target type. E.g. the guid of this type will be retrieved from the metadata methods.</param>
        /// <param name="metadataType">The type of the metadata.</param>
        /// <param name="targetKey">A key to identify the target types.</param>
        /// <param name="metadataKey">A key to identify the metadata types.</param>
        /// <returns><see cref="INamespaceBuilder"/> to support fluent programming.</returns>
        INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey);
    }
}
