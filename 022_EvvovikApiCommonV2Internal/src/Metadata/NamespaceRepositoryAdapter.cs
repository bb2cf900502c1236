/*
 * Serves both defining and locating namespaces by name over one wrapped repository. Defining
 * returns a builder adapter for chaining typed metadata definitions. Locating returns a
 * NamespaceAdapter, which passes the chunk service on to any gateway it creates.
 */
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.ChunkManagement.Contracts;
using Evvovik.Api.Common.V2.Metadata;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    internal class NamespaceRepositoryAdapter : INamespaceLocator, INamespaceDefiner
    {
        private readonly VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository _inner;
        private readonly IChunkService _chunkService;

        public NamespaceRepositoryAdapter(VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository inner, IChunkService chunkService)
        {
            _inner = inner;
            _chunkService = chunkService;
        }

        public INamespaceBuilder DefineNamespaceFor(string name)
        {
            // The repository is cast to the definer or locator interface on every call, so it must
            // implement both; otherwise these calls throw InvalidCastException.
            var innerNamespace = ((VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceDefiner) _inner).DefineNamespaceFor(name);
            return new NamespaceBuilderAdapter(innerNamespace);
        }

        public bool NamespaceIsDefinedFor(string name)
        {
            return ((VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceDefiner) _inner).NamespaceIsDefinedFor(name);
        }

        public INamespace GetNamespaceFor(string name)
        {
            return new NamespaceAdapter(((VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceLocator) _inner).GetNamespaceFor(name), _chunkService);
        }
    }
}
