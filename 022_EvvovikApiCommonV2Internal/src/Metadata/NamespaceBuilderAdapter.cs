/*
 * Wraps the fluent namespace builder so that definitions can be chained through the public
 * interface. Each definition is forwarded to the wrapped builder, and the builder it returns is
 * wrapped in a fresh adapter.
 */
using System;
using Evvovik.Api.Common.V2.Metadata;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    internal class NamespaceBuilderAdapter : INamespaceBuilder
    {
        private readonly VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceBuilder _inner;

        public NamespaceBuilderAdapter(VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceBuilder inner)
        {
            _inner = inner;
        }

        public INamespaceBuilder DefineTypedMetadata<TTarget, TTypedMetadata>(string targetKey, string metadataKey) where TTypedMetadata : new()
        {
            // Only turns the type arguments into Type objects; the new() constraint on the
            // metadata type is checked on this path only, since the Type overload accepts any
            // types.
            return DefineTypedMetadata(typeof(TTarget), typeof(TTypedMetadata), targetKey, metadataKey);
        }

        public INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey)
        {
            var innerNamespace = _inner.DefineTypedMetadata(targetType, metadataType, targetKey, metadataKey);
            return new NamespaceBuilderAdapter(innerNamespace);
        }
    }
}
