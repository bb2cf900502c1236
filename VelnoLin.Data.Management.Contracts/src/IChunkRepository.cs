using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.Contracts
{
    /// <summary>
    /// Stores chunks (blobs) under virtual paths relative to the chunk storage.
    /// </summary>
    public interface IChunkRepository
    {
        bool Exists(string virtualPath);

        /// <summary>
        /// Opens the chunk for reading; the caller disposes the stream.
        /// </summary>
        Stream LoadChunk(string virtualPath);

        /// <summary>
        /// Stores the stream's content from its current position, replacing a chunk of the same path.
        /// </summary>
        Task SaveChunkAsync(string virtualPath, Stream data, CancellationToken cancellationToken = default);

        void DeleteChunk(string virtualPath);

        long GetSizeInBytes(string virtualPath);

        /// <summary>
        /// How many bytes are left for new chunks.
        /// </summary>
        ulong FreeSpaceForChunks();
    }
}
