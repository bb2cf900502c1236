/*
 * Adds helper methods to any IChunkService: recursive directory copies, byte-array saves and loads
 * that return null instead of throwing. A directory copy first validates its arguments, then
 * GetFileCopyParameters resolves the source folder and maps every file under it to a destination
 * path below relativeDestinationPath. Each file is then opened, saved through the service and
 * closed, one at a time. The byte-array overloads wrap the array in a MemoryStream positioned at
 * zero, so callers need no Seek.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Data.ChunkManagement.Contracts
{
    public static class IChunkServiceExtensions
    {
        /// <summary>
        /// Files are saved in sequence, so a failure partway through leaves the earlier files saved
        /// and stops at the failing one.
        /// </summary>
        public static void CopyDirectory(this IChunkService chunkService, string absoluteSourcePath, string relativeDestinationPath)
        {
            ValidateCopyDirectoryParameters(chunkService, absoluteSourcePath, relativeDestinationPath);

            var fileCopies = GetFileCopyParameters(absoluteSourcePath, relativeDestinationPath);

            foreach (var fc in fileCopies)
            {
                // The stream is disposed here because Save leaves disposal to the caller.
                using (var sourceFileStream = File.OpenRead(fc.SourceFile))
                {
                    chunkService.Save(fc.DestinationFile, sourceFileStream);
                }
            }
        }

        public static async Task CopyDirectoryAsync(this IChunkService chunkService, string absoluteSourcePath, string relativeDestinationPath, CancellationToken cancellationToken)
        {
            ValidateCopyDirectoryParameters(chunkService, absoluteSourcePath, relativeDestinationPath);

            var fileCopies = GetFileCopyParameters(absoluteSourcePath, relativeDestinationPath);

            foreach (var fc in fileCopies)
            {
                // Checked before each file is opened, so cancelling stops the copy before the next
                // file rather than abandoning one that is already open.
                cancellationToken.ThrowIfCancellationRequested();

                using (var sourceFileStream = File.OpenRead(fc.SourceFile))
                {
                    await chunkService.SaveAsync(fc.DestinationFile, sourceFileStream, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        public static void Save(this IChunkService chunkService, string virtualPath, byte[] bytes)
        {
            if (chunkService == null)
                throw new ArgumentNullException(nameof(chunkService));

            // A null array is rejected before any stream is created, so the service is never
            // called.
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));

            using (var stream = new MemoryStream(bytes))
            {
                chunkService.Save(virtualPath, stream);
            }
        }

        public static async Task SaveAsync(this IChunkService chunkService, string virtualPath, byte[] bytes, CancellationToken cancellationToken)
        {
            if (chunkService == null)
                throw new ArgumentNullException(nameof(chunkService));

            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));

            using (var memoryStream = new MemoryStream(bytes))
            {
                await chunkService.SaveAsync(virtualPath, memoryStream, cancellationToken);
            }
        }

        /// <summary>
        /// Returns null if it fails, and does not throw any exceptions on failure.
        /// </summary>
        /// <param name="chunkService">The implementation of IChunkService.</param>
        /// <param name="virtualPath">The job/file to retrieve.</param>
        public static Stream TryLoad(this IChunkService chunkService, string virtualPath)
        {
            // A null service still throws, because the check sits outside the try and only
            // failures of Load become null.
            if (chunkService == null)
                throw new ArgumentNullException(nameof(chunkService));

            try
            {
                return chunkService.Load(virtualPath);
            }
            catch
            {
                // Every exception, including bad paths and missing chunks, maps to the same null
                // result.
                return null;
            }
        }

        /// <summary>
        /// Returns null if it fails, and does not throw any exceptions on failure.
        /// </summary>
        /// <param name="chunkService">The implementation of IChunkService.</param>
        /// <param name="virtualPath">The job/file to retrieve.</param>
        /// <param name="cancellationToken">A token for cancelling the operation.</param>
        public static async Task<Stream> TryLoadAsync(this IChunkService chunkService, string virtualPath, CancellationToken cancellationToken)
        {
            if (chunkService == null)
                throw new ArgumentNullException(nameof(chunkService));

            try
            {
                return await chunkService.LoadAsync(virtualPath, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                // An OperationCanceledException raised by the token is also caught, so
                // cancellation yields null instead of propagating.
                return null;
            }
        }

#region Private methods

        private static IEnumerable<FileCopyParameters> GetFileCopyParameters(string absoluteSourcePath, string relativeDestinationPath)
        {
            // Resolving relative input against the current directory makes the prefix length below
            // match FileInfo.FullName.
            absoluteSourcePath = Path.GetFullPath(absoluteSourcePath);

            var sourceDir = new DirectoryInfo(absoluteSourcePath);

            if (!sourceDir.Exists)
                throw new OwsMissingFolderException("Could not copy the directory to the server because source directory was not found.", absoluteSourcePath);

            // Trailing separators are trimmed so "C:\src\" and "C:\src" both give length 6, and
            // the +1 below then skips exactly one separator.
            var sourceDirNameLength = sourceDir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length;

            // The listing is taken eagerly and recursively, and empty subfolders yield no entries,
            // so they are not recreated.
            var allFiles = sourceDir.GetFiles("*.*", SearchOption.AllDirectories);

            // Example: with source "C:\src" (length 6), "C:\src\a\b.txt" becomes "a\b.txt" from
            // index 7, then "dest\a\b.txt" after combining with "dest". The Select runs lazily as
            // the caller iterates.
            return allFiles
                .Select(fileInfo => new FileCopyParameters(fileInfo.FullName, Path.Combine(relativeDestinationPath, fileInfo.FullName.Substring(sourceDirNameLength + 1, fileInfo.FullName.Length - sourceDirNameLength - 1))));
        }

        private static void ValidateCopyDirectoryParameters(IChunkService chunkService, string absoluteSourcePath, string relativeDestinationPath)
        {
            if (chunkService == null)
                throw new ArgumentNullException(nameof(chunkService));

            // Whitespace-only paths are rejected as well as null or empty ones.
            if (string.IsNullOrWhiteSpace(absoluteSourcePath))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(absoluteSourcePath));

            if (string.IsNullOrWhiteSpace(relativeDestinationPath))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(relativeDestinationPath));
        }

#endregion
    }
}
