using System.IO;
using System.Windows.Forms;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// Lets the user pick the directory to monitor.
    /// </summary>
    public static class DirectorySelector
    {
        /// <summary>
        /// Opens the folder dialog at the current directory; returns the chosen one, or the current
        /// one when the dialog is cancelled.
        /// </summary>
        public static string SelectDirectory(string currentDirectory)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (!string.IsNullOrEmpty(currentDirectory) && Directory.Exists(currentDirectory))
                {
                    dialog.SelectedPath = currentDirectory;
                }

                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : currentDirectory;
            }
        }
    }
}
