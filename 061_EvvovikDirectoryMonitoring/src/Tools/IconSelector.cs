using System;
using System.IO;
using Microsoft.Win32;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// Lets the user pick an image file as a monitor's icon.
    /// </summary>
    public static class IconSelector
    {
        /// <summary>
        /// Returns the chosen file as a URI string, or the current icon when the dialog is cancelled.
        /// </summary>
        public static string SelectIcon(string currentIcon)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Images (*.png;*.bmp;*.jpg;*.jpeg;*.ico;*.gif)|*.png;*.bmp;*.jpg;*.jpeg;*.ico;*.gif",
                CheckFileExists = true,
                Multiselect = false
            };

            if (!string.IsNullOrEmpty(currentIcon) && Uri.TryCreate(currentIcon, UriKind.Absolute, out var uri) && uri.IsFile)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(uri.LocalPath);
            }

            return dialog.ShowDialog() == true ? new Uri(dialog.FileName).AbsoluteUri : currentIcon;
        }
    }
}
