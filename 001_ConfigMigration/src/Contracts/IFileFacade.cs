using System.Collections.Generic;

namespace ConfigMigration.Contracts
{
    /// <summary>
    /// File operations used by the migration steps.
    /// </summary>
    public interface IFileFacade
    {
        /// <summary>
        /// Returns the path with a trailing backslash.
        /// </summary>
        string EnsurePostfixBackSlash(string path);

        /// <summary>
        /// Copies the file <paramref name="fileName"/> from the source folder to the target folder, overwriting it there.
        /// </summary>
        void CopyFile(string sourceDirectory, string targetDirectory, string fileName);

        /// <summary>
        /// True when the source file was written later than the target file, i.e. the target should be replaced.
        /// </summary>
        bool CompareFileDates(string sourceFilePath, string targetFilePath);

        /// <summary>
        /// Copies a folder. Files named in <paramref name="filesToIgnore"/> are skipped; a file named as a key of
        /// <paramref name="filesToCheckContent"/> is copied only when its text contains the value.
        /// </summary>
        void CopyDirectory(string sourceDirectory, string targetDirectory, bool recursive, List<string> filesToIgnore, Dictionary<string, string> filesToCheckContent);
    }
}
