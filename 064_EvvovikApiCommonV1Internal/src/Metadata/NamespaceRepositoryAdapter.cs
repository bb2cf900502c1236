using INamespaceRepository = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository;
using VelnoLin.Data.ChunkManagement.Contracts;
using Evvovik.Api.Common.V1.Metadata;

namespace Evvovik.Api.Common.V1.Internal.Metadata
{
    /// <summary>
    /// The first API version's namespace locator and definer: the second version's adapter.
    /// </summary>
    internal class NamespaceRepositoryAdapter : V2.Internal.Metadata.NamespaceRepositoryAdapter, INamespaceLocator, INamespaceDefiner
    {
        public NamespaceRepositoryAdapter(INamespaceRepository inner, IChunkService chunkService)
            : base(inner, chunkService)
        {
        }
    }
}
