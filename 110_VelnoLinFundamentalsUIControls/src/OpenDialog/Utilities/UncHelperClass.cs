using System;
using System.Text.RegularExpressions;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities
{
    /// <summary>
    /// Provides the helper class for UniversalResourceIdentifier operations
    /// </summary>
    public class UncHelperClass
    {
        /// <summary>
        /// Check if a file path is Uri
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>Whether the specified file path is Uri</returns>
        internal static bool IsUri(string path)
        {
            bool isUri = Uri.TryCreate(path, UriKind.Absolute, out Uri uri);
            if (uri != null && uri.IsUnc)
            {
                // A UNC path only counts when at least one name segment made of letters, digits,
                // hyphens or spaces is followed by a backslash.
                return Regex.Matches(path, @"(\\\\)?((?<Folder>[a-zA-Z0-9- ]+)(\\))").Count > 0;
            }

            // Any other absolute URI, including a plain drive path such as a file URI, counts as a
            // URI.
            return isUri;
        }

        /// <summary>
        /// Extracts the server name from a file path.
        /// </summary>
        /// <param name="path">The source file path.</param>
        /// <returns>The server name.</returns>
        internal static string ExtractServerName(string path)
        {
            bool isUri = Uri.TryCreate(path, UriKind.Absolute, out Uri uri);
            // For a UNC path this is the server part, for example "server" from \\server\share;
            // unparsable input gives an empty string.
            return isUri ? uri.DnsSafeHost : string.Empty;
        }
    }
}
