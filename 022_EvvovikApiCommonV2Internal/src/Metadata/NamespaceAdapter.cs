/*
 * Exposes one located metadata namespace and creates a new MetadataGateway on each CreateGateway
 * call; every gateway shares this namespace and this chunk service.
 */
using System;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.ChunkManagement.Contracts;
using Evvovik.Api.Common.V2.Metadata;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    internal class NamespaceAdapter : INamespace
    {
        private readonly VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespace _inner;
        private readonly IChunkService _chunkService;

        public NamespaceAdapter(VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespace inner, IChunkService chunkService)
        {
            _inner = inner;
            _chunkService = chunkService;
        }

        public IMetadataGateway<TAnchor, TMetadata> CreateGateway<TAnchor, TMetadata>(Func<TAnchor, Guid> getId, bool containsBinaryData = false) where TAnchor : class where TMetadata : class, new()
        {
            // The cast requires the wrapped namespace to be the concrete Namespace class, so any
            // other implementation throws InvalidCastException here.
            return new MetadataGateway<TAnchor, TMetadata>(_chunkService, (VelnoLin.Business.Model.ExternalMetaData.Namespace.Namespace)_inner, getId, containsBinaryData);
        }
    }
}
