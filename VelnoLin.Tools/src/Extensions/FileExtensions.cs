using System;
using System.IO;
using System.Security;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Checks on a file given by its path.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// True if the file exists and has the read-only attribute.
        /// </summary>
        public static bool IsFileReadOnly(this string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            return fileInfo.Exists && fileInfo.IsReadOnly;
        }

        /// <summary>
        /// True if the current user may open the existing file for writing. The file is opened and
        /// closed again without being changed.
        /// </summary>
        public static bool HasWritePermissionOnFile(this string filePath)
        {
            try
            {
                using (new FileStream(filePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                {
                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (SecurityException)
            {
                return false;
            }
        }

        /// <summary>
        /// True if the current user can create files in the existing directory; found by creating
        /// and deleting an empty probe file in it.
        /// </summary>
        public static bool HasWritePermissionOnDirectory(this string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                return false;
            }

            var probeFile = Path.Combine(directoryPath, Path.GetRandomFileName());
            try
            {
                using (new FileStream(probeFile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (SecurityException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
