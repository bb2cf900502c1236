using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigMigration.Contracts;

namespace ConfigMigration
{
    /// <summary>
    /// File system operations of the migration, on the real file system.
    /// </summary>
    public class FileFacade : IFileFacade
    {
        /// <summary>
        /// Appends a backslash unless the path already ends in one: "C:\data" becomes "C:\data\",
        /// and an empty path becomes "\". Only the backslash counts, so "C:/data/" still gets one.
        /// </summary>
        public string EnsurePostfixBackSlash(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            return path.EndsWith("\\", StringComparison.Ordinal) ? path : path + "\\";
        }

        public void CopyFile(string sourceDirectory, string targetDirectory, string fileName)
        {
            var sourceFilePath = Path.Combine(sourceDirectory, fileName);
            if (!File.Exists(sourceFilePath))
            {
                throw new FileNotFoundException($"[CopyFile] The file '{sourceFilePath}' could not be found.", sourceFilePath);
            }

            var targetFilePath = Path.Combine(targetDirectory, fileName);
            var targetFolder = Path.GetDirectoryName(targetFilePath);
            // fileName may contain subfolders, so the target folder is created first; File.Copy
            // does not create missing directories.
            if (!string.IsNullOrEmpty(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }

            File.Copy(sourceFilePath, targetFilePath, true);
        }

        /// <summary>
        /// True only when the source was written strictly later than the target; equal times give
        /// false.
        /// </summary>
        public bool CompareFileDates(string sourceFilePath, string targetFilePath)
        {
            return File.GetLastWriteTimeUtc(sourceFilePath) > File.GetLastWriteTimeUtc(targetFilePath);
        }

        public void CopyDirectory(string sourceDirectory, string targetDirectory, bool recursive, List<string> filesToIgnore, Dictionary<string, string> filesToCheckContent)
        {
            var source = new DirectoryInfo(sourceDirectory);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException($"[CopyDirectory] The folder '{sourceDirectory}' could not be found.");
            }

            Directory.CreateDirectory(targetDirectory);

            foreach (var file in source.GetFiles())
            {
                // Matching uses the bare file name, ignores case, and applies in every folder of
                // the recursion.
                if (filesToIgnore != null && filesToIgnore.Any(f => string.Equals(f, file.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var contentToCheck = filesToCheckContent?.FirstOrDefault(p => string.Equals(p.Key, file.Name, StringComparison.OrdinalIgnoreCase));
                // With no matching entry the default pair has a null Key, so the file is copied. A
                // listed file is copied only when its text contains the given value.
                if (contentToCheck?.Key != null && !File.ReadAllText(file.FullName).Contains(contentToCheck.Value.Value))
                {
                    continue;
                }

                file.CopyTo(Path.Combine(targetDirectory, file.Name), true);
            }

            if (!recursive)
            {
                return;
            }

            foreach (var subDirectory in source.GetDirectories())
            {
                CopyDirectory(subDirectory.FullName, Path.Combine(targetDirectory, subDirectory.Name), true, filesToIgnore, filesToCheckContent);
            }
        }
    }
}
