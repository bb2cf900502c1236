/*
 * Gives typed access to external metadata stored for an anchor object. Each call turns the anchor
 * into its Guid with the supplied getId function and forwards the call to the wrapped namespace
 * along with the anchor type. For lookup and deletion it also passes the metadata type. Instances
 * are made by NamespaceAdapter.CreateGateway.
 */
using System;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.ChunkManagement.Contracts;
using Evvovik.Api.Common.V2.Metadata;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    internal partial class MetadataGateway<TAnchor, TMetadata> : IMetadataGateway<TAnchor, TMetadata>
    {
        private readonly IChunkService _chunkService;
        private readonly VelnoLin.Business.Model.ExternalMetaData.Namespace.Namespace _inner;
        /// <summary>
        /// Maps an anchor to the Guid that its metadata is keyed by; it is called once per
        /// operation.
        /// </summary>
        private readonly Func<TAnchor, Guid> _getId;
        private readonly bool _containsBinaryData;

        public MetadataGateway(IChunkService chunkService, VelnoLin.Business.Model.ExternalMetaData.Namespace.Namespace inner, Func<TAnchor, Guid> getId, bool containsBinaryData)
        {
            _chunkService = chunkService;
            _inner = inner;
            _getId = getId;
            _containsBinaryData = containsBinaryData;
        }

        public bool HasMetadataFor(TAnchor target)
        {
            return _inner.HasMetadataFor(_getId(target), typeof(TAnchor), typeof(TMetadata));
        }

        public void StoreMetadataFor(TAnchor target, TMetadata metadata)
        {
            // The argument order differs from the other two calls: the metadata object comes
            // first, then the anchor type, then the id.
            _inner.StoreMetadataFor(metadata, typeof(TAnchor), _getId(target));
        }

        public void DeleteMetadataFor(TAnchor target)
        {
            _inner.DeleteMetadataFor(_getId(target), typeof(TAnchor), typeof(TMetadata));
        }
    }
}
