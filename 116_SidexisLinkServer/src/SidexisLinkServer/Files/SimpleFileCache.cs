/*
 * Keeps copies of preview images in a folder under the system temp path and bounds how many files
 * it holds. A cached file is named by the patient and media part of its local name. The limit is
 * capped at 64000, and once the file count exceeds it, Flush deletes the oldest files by creation
 * time, about 2% of the limit per flush. Lookups and adds both hold one lock. A limit of zero
 * makes lookups miss and adds do nothing.
 */
using System;
using System.IO;
using System.Linq;
using SidexisLink;

namespace SidexisLinkServer.Files
{
    public class SimpleFileCache
    {
        private readonly object _lock = new object();
        private readonly Logger _logger;
        private long _cacheFlushItemCount;
        private long _maxCacheSize;

        public long MaxCacheSize
        {
            get => _maxCacheSize;
            set
            {
                // Example: 10000 gives a flush count of 200, and 64000 gives 1280. Limits below 50
                // give 0 (40 × 0.02 = 0.8 truncates to 0), yet Flush still deletes one file,
                // because the count check runs after the first delete.
                _maxCacheSize = (value > 64000) ? 64000 : value;
                _cacheFlushItemCount = (long) (_maxCacheSize * 0.02);
            }
        }

        /// <summary>
        /// The constructor fills this with the default folder. A different folder assigned later is
        /// neither created nor trimmed at construction.
        /// </summary>
        public string CacheFolder { get; set; }

        public SimpleFileCache(Logger logger, long maxCacheSize)
        {
            // The folder must exist before ShouldClean enumerates it, or EnumerateFiles throws.
            CheckValidCacheFolder();
            // Set before ShouldClean, which compares against it. _logger is assigned before Flush,
            // which logs.
            MaxCacheSize = maxCacheSize;
            _logger = logger;
            if (ShouldClean())
            {
                Flush();
            }
            _logger.Info(GetCacheInformation());
        }

        public string GetFilePath(string fileName)
        {
            lock(_lock)
            {
                if (MaxCacheSize == 0)
                {
                    return string.Empty;
                }

                var filePath = Path.Combine(CacheFolder, fileName);
                if (File.Exists(filePath))
                {
                    return filePath;
                }

                _logger.Debug($"Could not fetch {filePath} from cache.");
                // An empty string means a miss, both when the cache is disabled and when the file
                // is absent.
                return string.Empty;
            }
        }

        public void AddFileOverwriteExistingOne(string localPreviewUri)
        {
            // These checks run outside the lock; only the copy and the trim are serialized.
            if (string.IsNullOrEmpty(localPreviewUri) || !File.Exists(localPreviewUri) ||
                MaxCacheSize == 0)
            {
                return;
            }

            lock(_lock)
            {
                try
                {
                    var fileName = Filemanager.GetPreviewFileNameFromLocalUri(localPreviewUri);
                    // The cached name drops the timestamp, so a newer preview for the same patient
                    // and media overwrites the older copy instead of adding a file.
                    var cachedFilepath = Path.Combine(CacheFolder, Path.GetFileName(fileName));
                    File.Copy(localPreviewUri, cachedFilepath, true);
                    _logger.Debug("Cache Add: " + fileName);
                    // The check follows each add. For example, with a limit of 100, the 101st file
                    // triggers a flush of 2 files and leaves 99.
                    if (ShouldClean())
                    {
                        Flush();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"Could not add {localPreviewUri} to cache: {ex.Message}");
                }
            }
        }

        private bool ShouldClean()
        {
            var directory = new DirectoryInfo(CacheFolder);
            // Strictly greater: exactly MaxCacheSize files do not trigger a flush.
            return ((directory.EnumerateFiles().LongCount() ) > MaxCacheSize);
        }

        private string GetCacheInformation()
        {
            var directory = new DirectoryInfo(CacheFolder);
            var files = directory.EnumerateFiles();
            return $"Cached files: {files.LongCount()}|{MaxCacheSize}|{_cacheFlushItemCount}";
        }

        private void Flush()
        {
            var directory = new DirectoryInfo(CacheFolder);
            var files =
                directory.EnumerateFiles().OrderBy(@file => @file.CreationTime);
            long flushItems = _cacheFlushItemCount;

            try
            {
                _logger.Debug($"Cache flush {flushItems} files");
                int count = 0;
                foreach (var file in files)
                {
                    // An exception ends the loop, so files already deleted stay deleted and the
                    // remainder waits for the next add.
                    File.Delete(file.FullName);
                    _logger.Debug($"Cache Delete: {file.Name} {file.CreationTime}");
                    count++;
                    if (count >= flushItems)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"Could not delete cache file {ex.Message}");
            }
        }

        private void CheckValidCacheFolder()
        {
            if (string.IsNullOrEmpty(CacheFolder))
            {
                CacheFolder = Path.Combine(Path.GetTempPath(), "SidexisLinkCache");
            }

            if (!Directory.Exists(CacheFolder))
            {
                Directory.CreateDirectory(CacheFolder);
            }
        }
    }
}
