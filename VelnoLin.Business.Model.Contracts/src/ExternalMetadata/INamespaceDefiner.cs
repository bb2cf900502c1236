using System;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Defines the namespaces of the external metadata store.
    /// </summary>
    public interface INamespaceDefiner
    {
        /// <summary>
        /// Defines the namespace (or takes the one already defined) and gives a builder to define
        /// the metadata kept in it.
        /// </summary>
        INamespaceBuilder DefineNamespaceFor(string name);

        bool NamespaceIsDefinedFor(string name);
    }

    /// <summary>
    /// Defines which metadata a namespace keeps for which targets; calls can be chained.
    /// </summary>
    public interface INamespaceBuilder
    {
        /// <summary>
        /// Defines that metadata of the type is kept for targets of the type, stored under the keys.
        /// </summary>
        INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey);
    }
}
