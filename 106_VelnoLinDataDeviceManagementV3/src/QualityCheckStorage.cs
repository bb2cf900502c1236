/*
 * Maps relative keys onto a quality-check folder under the media share's UNC path. Files are read,
 * saved and deleted through the chunk repository, while folders are created, listed and deleted
 * directly with System.IO. TryLoad, Save and Delete check the key format first. Every path is
 * resolved through GetRelativePath, which throws if the key would lead outside the root folder.
 * Existence checks use the full path on the share, while chunk repository calls receive the
 * share-relative key.
 */
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;
using System;
using System.IO;
using System.Threading.Tasks;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Handles IO operations to quality checks.
    /// </summary>
    public class QualityCheckStorage
    {
        private readonly IChunkRepository _chunkRepository;
        private readonly string _pdataPath;
        private readonly string _rootPath;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <exception cref="Exception"></exception>
        public QualityCheckStorage(IChunkRepository chunkRepository, ISecureMediaShare mediaShare)
        {
            _chunkRepository = chunkRepository;

            _pdataPath = mediaShare.UncPath;
            // The root is relative to the share, so the same combined key can be handed to the
            // chunk repository.
            _rootPath = $"Service\\QualityChecks";

            if (!Directory.Exists(_pdataPath))
                throw new Exception($"PDATA dir does not exist: {_pdataPath}");
        }

        /// <summary>
        /// Attempts to read a quality check from storage if it exists.
        /// </summary>
        public Stream TryLoad(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);


            var fullPath = GetFullPath(relativePath);

            // Returns null instead of throwing when nothing is there. A directory at the key also
            // gives null, since File.Exists is false for directories.
            if (!File.Exists(fullPath))
                return null;

            var relative = GetRelativePath(relativePath);
            return _chunkRepository.LoadChunk(relative);
        }

        /// <summary>
        /// Saves a quality check binary.
        /// </summary>
        public async Task Save(string relativePath, Stream stream = null)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            // A null stream means the key names a folder. CreateDirectory also succeeds if the
            // folder already exists.
            if (stream is null)
            {
                var fullPath = GetFullPath(relativePath);
                Directory.CreateDirectory(fullPath);
            }
            else
            {
                await _chunkRepository.SaveChunkAsync(GetRelativePath(relativePath), stream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes a quality check binary.
        /// </summary>
        public void Delete(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            var fullPath = GetFullPath(relativePath);

            // it's a file
            if (File.Exists(fullPath))
            {
                _chunkRepository.DeleteChunk(GetRelativePath(relativePath));
                return;
            }

            // it's a directory
            if (Directory.Exists(fullPath))
            {
                Directory.Delete(fullPath, true);
                return;
            }

            throw new DirectoryNotFoundException($"No directory or file exist for relative path: {relativePath}");
        }

        /// <summary>
        /// Attempts to list a folder contents.
        /// </summary>
        public DirectoryInfo TryList(string relativePath)
        {
            var fullPath = GetFullPath(relativePath);

            var info = new DirectoryInfo(fullPath);
            if (info.Exists)
                return info;
            
            return null;
        }

        private string GetRelativePath(string relativePath)
        {
            var combined = Path.Combine(_rootPath, relativePath);

            var separator = Path.DirectorySeparatorChar.ToString();
            // Trimming and then appending one separator makes the root end in exactly one
            // separator, for example "share\Service\QualityChecks\".
            var rootFull = Path.GetFullPath(Path.Combine(_pdataPath, _rootPath)).TrimEnd(Path.DirectorySeparatorChar) + separator;
            var targetFull = Path.GetFullPath(Path.Combine(_pdataPath, combined));

            // Adding a separator to the target lets a key that resolves to the root itself pass.
            // The root's trailing separator stops a sibling such as "Service\QualityChecksOld"
            // from matching the prefix. The comparison ignores case.
            if (!(targetFull + separator).StartsWith(rootFull, StringComparison.OrdinalIgnoreCase))
                throw new Exception($"Key must stay within the quality check folder: {relativePath}");

            return combined;
        }

        private string GetFullPath(string relativePath)
        {
            return Path.Combine(_pdataPath, GetRelativePath(relativePath));
        }

        /// <summary>
        /// Keys are relative to the root and use backslashes. Any "..", even inside a name such as
        /// "a..b", is rejected. Leading and trailing backslashes are checked after trimming
        /// whitespace.
        /// </summary>
        private static void AssertRelativePathIsInCorrectFormat(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath))
                throw new Exception("Key must not be empty.");

            if (relativePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                throw new Exception($"Key contains illegal characters: {relativePath}");

            if (relativePath.Trim().StartsWith("\\"))
                throw new Exception("Key must not start with '\\'");

            if (relativePath.Trim().EndsWith("\\"))
                throw new Exception("Key must not end with '\\'");

            if (relativePath.Trim().Contains(".."))
                throw new Exception("Key must not contain '..'");
        }
    }
}
