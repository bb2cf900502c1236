using System;
using System.IO;

namespace VelnoLin.Tools.Extensions.IO
{
    /// <summary>
    /// Provides working folders of the application.
    /// </summary>
    public static class FolderManager
    {
        /// <summary>
        /// Returns the folder <paramref name="folderName"/> in the current user's temp folder, creating it if it
        /// does not exist yet. Files already in it are kept.
        /// </summary>
        public static string ProvideUserTempFolder(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName))
            {
                throw new ArgumentException("A folder name is needed.", nameof(folderName));
            }

            var folder = Path.Combine(Path.GetTempPath(), folderName);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
