using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// The server's chunk storage: each chunk is a file on the media share (PData), its virtual path the file's path
    /// relative to the share (e.g. P_12\...\image.dcm, PrivateStorage\...).
    /// </summary>
    public class FileChunkRepository : IChunkRepository
    {
        private const int CopyBufferSize = 81920;

        private readonly IMediaShare _mediaShare;

        public FileChunkRepository(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
        }

        public bool Exists(string virtualPath)
        {
            return System.IO.File.Exists(FullPath(virtualPath));
        }

        public Stream LoadChunk(string virtualPath)
        {
            return new FileStream(FullPath(virtualPath), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Task SaveChunkAsync(string virtualPath, Stream data, CancellationToken cancellationToken = default)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            var path = FullPath(virtualPath);
            return MediaShareFiles.ReplaceAsync(path, file => data.CopyToAsync(file, CopyBufferSize, cancellationToken));
        }

        /// <summary>
        /// Deletes the chunk's file; a chunk that is not there is no error.
        /// </summary>
        public void DeleteChunk(string virtualPath)
        {
            var path = FullPath(virtualPath);
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
        }

        public long GetSizeInBytes(string virtualPath)
        {
            var file = new FileInfo(FullPath(virtualPath));
            if (!file.Exists)
                throw new FileNotFoundException($"The chunk '{virtualPath}' does not exist.", virtualPath);

            return file.Length;
        }

        /// <summary>
        /// The free space of the media share's volume.
        /// </summary>
        public ulong FreeSpaceForChunks()
        {
            return MediaShareFiles.AvailableFreeSpace(_mediaShare.UncPath);
        }

        private string FullPath(string virtualPath)
        {
            return MediaShareFiles.Combine(_mediaShare.UncPath, virtualPath, nameof(virtualPath));
        }
    }
}
