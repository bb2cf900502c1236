/*
 * File-backed store rooted at a "PrivateStorage" folder under the media share's UNC path, with
 * keys as relative paths. File reads, writes and deletes go through the chunk repository using the
 * path relative to the share. Existence checks, directory creation and deletion, and listing use
 * the file system directly under the full path. Load, save and delete validate the key format
 * first; listing instead resolves the full path and checks that it stays inside the storage root.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Api.AppServices.V2.PrivateStorage
{
    public class PrivateStore
    {
        private const string RootPath = "PrivateStorage";
        private readonly IChunkRepository _chunkRepository;
        private readonly string _pdataPath;

        /// <summary>
        /// The share path is read once, and construction fails with an exception if that directory
        /// does not exist at that moment.
        /// </summary>
        public PrivateStore(IChunkRepository chunkRepository, IMediaShare mediaShare)
        {
            _chunkRepository = chunkRepository;
            _pdataPath = mediaShare.UncPath;
            if (!Directory.Exists(_pdataPath)) throw new Exception("PDATA dir does not exist: " + _pdataPath);
        }

        public Stream TryLoad(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            // File.Exists is false for a directory, so a key naming a directory loads as null.
            if (!File.Exists(GetFullPath(relativePath))) 
                return null;

            return _chunkRepository.LoadChunk(GetRelativePath(relativePath));
        }

        public async Task Save(string relativePath, Stream stream = null)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            // A null stream means create a directory at the key; CreateDirectory also creates
            // missing parents and does nothing if the directory exists.
            if (stream == null)
                Directory.CreateDirectory(GetFullPath(relativePath));
            else
                await _chunkRepository.SaveChunkAsync(GetRelativePath(relativePath), stream).ConfigureAwait(false);
        }

        /// <summary>
        /// Files are removed through the chunk repository and directories recursively with all
        /// their contents. A key matching neither raises DirectoryNotFoundException, which the
        /// facade turns into 404.
        /// </summary>
        public void Delete(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            var fullLocalPath = GetFullPath(relativePath);

            if (File.Exists(fullLocalPath))
            {
                _chunkRepository.DeleteChunk(GetRelativePath(relativePath));
            }
            else if (Directory.Exists(fullLocalPath))
            {
                Directory.Delete(fullLocalPath, true);
            }
            else
            {
                throw new DirectoryNotFoundException("No directory or file exist for relative path: " + relativePath);
            }
        }

        /// <summary>
        /// The key format is not checked here. An empty key resolves to the storage root itself,
        /// and Path.GetFullPath resolves ".." segments before IsInsideRoot compares. A key naming a
        /// file gives null.
        /// </summary>
        public DirectoryInfo TryList(string relativePath)
        {
            var fullPath = Path.GetFullPath(GetFullPath(relativePath));
            if (!IsInsideRoot(fullPath))
                throw new Exception("Key must not point outside of the storage: " + relativePath);

            var directoryInfo = new DirectoryInfo(fullPath);

            if (directoryInfo.Exists)
            {
                return directoryInfo;
            }

            return null;
        }

        private static string GetRelativePath(string relativePath)
        {
            return Path.Combine(RootPath, relativePath);
        }

        private string GetFullPath(string relativePath)
        {
            return Path.Combine(_pdataPath, GetRelativePath(relativePath));
        }

        /// <summary>
        /// Compares case-insensitively after trimming trailing separators. The separator appended
        /// before StartsWith keeps a sibling such as "PrivateStorageX" from matching the root
        /// "PrivateStorage".
        /// </summary>
        private bool IsInsideRoot(string fullPath)
        {
            var rootPath = Path.GetFullPath(Path.Combine(_pdataPath, RootPath)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var candidate = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(candidate, rootPath, StringComparison.OrdinalIgnoreCase)
                || candidate.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trim keeps surrounding whitespace from hiding a leading or trailing backslash, the
        /// separator the facade produces from "/". ".." is rejected anywhere, including inside
        /// names such as "a..b".
        /// </summary>
        private static void AssertRelativePathIsInCorrectFormat(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath)) throw new Exception("Key must not be empty.");

            if (relativePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0) 
                throw new Exception("Key contains illegal characters: " + relativePath);

            if (relativePath.Trim().StartsWith("\\")) throw new Exception("Key must not start with '\\'");

            if (relativePath.Trim().EndsWith("\\")) throw new Exception("Key must not end with '\\'");

            if (relativePath.Trim().Contains("..")) throw new Exception("Key must not contain '..'");
        }
    }
}
