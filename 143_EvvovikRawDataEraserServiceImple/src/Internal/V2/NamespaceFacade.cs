/*
 * Adapts one namespace object to the facade interface, with typed metadata keyed by the type
 * argument T and a target GUID.
 */
using Evvovik.Api.RawDataEraser.V2;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using System;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    internal class NamespaceFacade : INamespaceFacade
    {
        private readonly INamespace _namespace;

        public NamespaceFacade(INamespace @namespace)
        {
            _namespace = @namespace;
        }

        public TTypedMetadata TryLoadMetadataFor<T, TTypedMetadata>(Guid targetGuid)
            where T : class
            where TTypedMetadata : class, new()
        {
            // The extension method is called in its static form here. T serves only as the type
            // key, matching the typeof(T) passed when storing.
            return NamespaceExtensions.TryLoadMetadataFor<T, TTypedMetadata>(_namespace, targetGuid);
        }

        public void StoreMetadataFor<T, TTypedMetadata>(Guid targetGuid, TTypedMetadata metadata)
            where T : class
            where TTypedMetadata : class, new()
        {
            _namespace.StoreMetadataFor(metadata, typeof (T), targetGuid);
        }
    }
}
