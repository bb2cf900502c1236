using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// The chunk service inside the server: the same chunk storage and record locations its chunk controller serves to
    /// the clients, without the round trip over HTTP (the server's own services, e.g. the metadata namespaces of the
    /// add-ons' server migrations, store their chunks through it). Virtual paths take '/' or '\' as the controller does.
    /// </summary>
    public class LocalChunkService : IChunkService
    {
        private readonly IChunkRepository _chunkRepository;
        private readonly IVirtualStorageLocationProvider _virtualStorageLocationProvider;

        public LocalChunkService(IChunkRepository chunkRepository, IVirtualStorageLocationProvider virtualStorageLocationProvider)
        {
            _chunkRepository = chunkRepository ?? throw new ArgumentNullException(nameof(chunkRepository));
            _virtualStorageLocationProvider = virtualStorageLocationProvider ?? throw new ArgumentNullException(nameof(virtualStorageLocationProvider));
        }

        /// <summary>
        /// The path comes from the location provider as is, without Normalize.
        /// </summary>
        public string GetVirtualPath(DtoBase dto) => _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(dto);

        public Task<string> GetVirtualPathAsync(DtoBase body, CancellationToken cancellationToken) => Task.FromResult(GetVirtualPath(body));

        /// <summary>
        /// Blocks the calling thread until the save ends. It passes no token, so the save cannot be
        /// cancelled.
        /// </summary>
        public void Save(string virtualPath, Stream data) => SaveAsync(virtualPath, data, CancellationToken.None).GetAwaiter().GetResult();

        public Task SaveAsync(string virtualPath, Stream data, CancellationToken cancellationToken) => _chunkRepository.SaveChunkAsync(Normalize(virtualPath), data, cancellationToken);

        public Stream Load(string virtualPath) => _chunkRepository.LoadChunk(Normalize(virtualPath));

        /// <summary>
        /// The Async forms run the synchronous call and wrap its result. The token is ignored, and
        /// the work is finished before the task is returned.
        /// </summary>
        public Task<Stream> LoadAsync(string virtualPath, CancellationToken cancellationToken) => Task.FromResult(Load(virtualPath));

        public bool Exists(string virtualPath) => _chunkRepository.Exists(Normalize(virtualPath));

        public Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken) => Task.FromResult(Exists(virtualPath));

        public long GetSize(string virtualPath) => _chunkRepository.GetSizeInBytes(Normalize(virtualPath));

        public Task<long> GetSizeAsync(string virtualPath, CancellationToken cancellationToken) => Task.FromResult(GetSize(virtualPath));

        public void Delete(string virtualPath) => _chunkRepository.DeleteChunk(Normalize(virtualPath));

        /// <summary>
        /// An exception from Delete is thrown to the caller here, not stored in the returned task.
        /// </summary>
        public Task DeleteAsync(string virtualPath, CancellationToken cancellationToken)
        {
            Delete(virtualPath);
            return Task.CompletedTask;
        }

        public ulong GetAvailableSpaceInPData() => _chunkRepository.FreeSpaceForChunks();

        public Task<ulong> GetAvailableSpaceInPDataAsync(CancellationToken cancellationToken) => Task.FromResult(GetAvailableSpaceInPData());

        private static string Normalize(string virtualPath)
        {
            if (string.IsNullOrEmpty(virtualPath)) throw new ArgumentException("A virtual path is needed.", nameof(virtualPath));
            // Slashes become backslashes, so "a/b" and "a\b" name the same chunk. Null or empty
            // paths throw before the repository is reached.
            return virtualPath.Replace("/", "\\");
        }
    }
}
