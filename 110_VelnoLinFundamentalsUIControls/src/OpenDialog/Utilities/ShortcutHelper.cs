using System.IO;
using Shell32;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities
{
    /// <summary>
    /// Provides the helper class for Shortcut operations
    /// </summary>
    abstract class ShortcutHelper
    {
        /// <summary>
        /// Checks the specified file path is Shortcut (*.lnk)
        /// </summary>
        /// <param name="path">The file path to check</param>
        /// <returns>Whether the specified file path is Shortcut (*.lnk).</returns>
        internal static bool IsShortcut(string path)
        {
            // A missing file is reported as not a shortcut without starting the shell, so the COM
            // calls below only run for existing files.
            if (!File.Exists(path))
                return false;

            try
            {
                string directoryName = Path.GetDirectoryName(path);
                string fileName = Path.GetFileName(path);

                // Any shell failure, including a null folder from NameSpace, falls to the catch
                // and yields false instead of throwing.
                Shell shell = new Shell();
                Folder folder = shell.NameSpace(directoryName);
                FolderItem folderItem = folder.ParseName(fileName);
                
                if (folderItem != null)
                {
                    return folderItem.IsLink;
                }
            }
            catch
            {
                // do nothing
            }

            return false;
        }
    }
}
