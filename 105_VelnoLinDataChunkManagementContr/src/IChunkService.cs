using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.ChunkManagement.Contracts
{
    /// <summary>
    /// Stores and retrieves chunks of immutable bytes.
    /// </summary>
    public interface IChunkService
    {
        ///<summary>
        ///Returns a virtual path for a dto, but performs no modification on it. It doesn't call save.
        ///</summary>
        ///<returns>A string containing the name and relative position in the data where the file or folder will live.</returns>
        string GetVirtualPath(DtoBase dto);

        /// <summary>
        /// Writes a copy of a stream to a unique location based on the sha512 hash.
        /// The filename is input.Sha512 + extension.
        /// The provided stream is not modified and it remains the caller's responsibility to dispose it. Callers are also expected to Seek the stream if required.
        /// </summary>
        /// <param name="virtualPath">Filename provided by GetVirtualPath or GetVirtualPathAsync.</param>
        /// <param name="data">Any Stream. File, MemoryStream, etc.</param>
        void Save(string virtualPath, Stream data);

        /// <summary>
        /// Writes a copy of a stream to a unique location based on the sha512 hash.
        /// The filename is input.Sha512 + extension.
        /// The provided stream is not modified and it remains the caller's responsibility to dispose it. Callers are also expected to Seek the stream if required.
        /// </summary>
        /// <param name="virtualPath">Filename provided by GetVirtualPath or GetVirtualPathAsync.</param>
        /// <param name="data">Any Stream. File, MemoryStream, etc.</param>
        /// <param name="cancellationToken">For cancelling the request.</param>
        Task SaveAsync(string virtualPath, Stream data, CancellationToken cancellationToken);

        /// <summary>
        /// Discovers a resource saved in the current data object on disk.
        /// </summary>
        /// <param name="virtualPath">Filename provided by GetVirtualPath or GetVirtualPathAsync.</param>
        /// <returns>Returns a stream of the resource. Callers are also expected to Seek the stream if required.</returns>
        Stream Load(string virtualPath);

        /// <summary>
        /// Discovers a resource saved in the current data object on disk.
        /// </summary>
        /// <param name="virtualPath">Filename provided by GetVirtualPath or GetVirtualPathAsync.</param>
        /// <param name="cancellationToken">For cancelling the request.</param>
        /// <returns>Returns a stream of the resource. Callers are also expected to Seek the stream if required.</returns>
        Task<Stream> LoadAsync(string virtualPath, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a virtual path for a dto, but performs no modification on it. It doesn't call save.
        /// </summary>
        /// <param name="body">File or Folder.</param>
        /// <param name="cancellationToken">For cancelling the request.</param>
        ///<returns>A string containing the name and relative position in the data where the file or folder will live.</returns>
        Task<string> GetVirtualPathAsync(DtoBase body, CancellationToken cancellationToken);

        /// <summary>
        /// Checks if a resource already exists.
        /// </summary>
        bool Exists(string virtualPath);

        /// <summary>
        /// Checks if a resource already exists.
        /// </summary>
        /// <param name="virtualPath">The local physical file path of the chunk storage to check. Where the chunk should exist if already saved. Can be acquired with GetVirtualPath(). Does not include provider prefix.</param>
        Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the number of bytes a chunk uses.
        /// </summary>
        /// <param name="virtualPath">The local physical file path of the chunk storage to check. Where the chunk should exist if already saved. Can be acquired with GetVirtualPath(). Does not include provider prefix.</param>
        long GetSize(string virtualPath);

        /// <summary>
        /// Gets the number of bytes a chunk uses.
        /// </summary>
        /// <param name="virtualPath">The local physical file path of the chunk storage to check. Where the chunk should exist if already saved. Can be acquired with GetVirtualPath(). Does not include provider prefix.</param>
        Task<long> GetSizeAsync(string virtualPath, CancellationToken cancellationToken);

        /// <summary>
        /// Removes a chunk.
        /// </summary>
        /// <param name="virtualPath">The local physical file path of the chunk storage to check. Where the chunk should exist if already saved. Can be acquired with GetVirtualPath(). Does not include provider prefix.</param>
        void Delete(string virtualPath);

        /// <summary>
        /// Removes a chunk.
        /// </summary>
        /// <param name="virtualPath">The local physical file path of the chunk storage to check. Where the chunk should exist if already saved. Can be acquired with GetVirtualPath(). Does not include provider prefix.</param>
        Task DeleteAsync(string virtualPath, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the available space.
        /// </summary>
        ulong GetAvailableSpaceInPData();

        /// <summary>
        /// Gets the available space.
        /// </summary>
        Task<ulong> GetAvailableSpaceInPDataAsync(CancellationToken cancellationToken);
    }
}
