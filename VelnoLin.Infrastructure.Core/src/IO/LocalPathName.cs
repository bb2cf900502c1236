using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// A parsed local folder path "C:\folder...".
    /// </summary>
    public class LocalPathName
    {
        /// <param name="localPath">The path to parse.</param>
        /// <param name="noThrow">When true an invalid path sets <see cref="IsValid"/> false and <see cref="ErrorMessage"/>;
        /// otherwise it throws an <see cref="ArgumentException"/>.</param>
        public LocalPathName(string localPath, bool noThrow)
        {
            var error = Parse(localPath);
            if (error != null)
            {
                if (!noThrow)
                {
                    throw new ArgumentException(error, nameof(localPath));
                }

                ErrorMessage = error;
            }
        }

        /// <summary>The one path that names no folder (what a share without local path has).</summary>
        public static LocalPathName Empty { get; } = new LocalPathName(null, true);

        public bool IsValid => ErrorMessage == null;

        public string ErrorMessage { get; }

        /// <summary>The drive, e.g. "C:".</summary>
        public string Drive { get; private set; }

        /// <summary>The root folder, e.g. "C:\".</summary>
        public string RootPath => IsValid ? Drive + @"\" : null;

        public IEnumerable<string> Folders { get; private set; } = Enumerable.Empty<string>();

        /// <summary>"C:\folder..." without a trailing separator; the root keeps its separator ("C:\").</summary>
        public string FolderFullPath => IsValid ? (Folders.Any() ? Drive + @"\" + string.Join(@"\", Folders) : RootPath) : null;

        /// <summary>
        /// Whether <paramref name="path"/> names the same folder, ignoring case and trailing separators.
        /// </summary>
        public bool Equals(string path)
        {
            var other = new LocalPathName(path, true);
            return IsValid && other.IsValid && string.Equals(FolderFullPath, other.FolderFullPath, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return FolderFullPath ?? string.Empty;
        }

        private string Parse(string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath))
            {
                return "No local path was given.";
            }

            var path = localPath.Trim().Replace('/', '\\');
            if (path.Length < 2 || !char.IsLetter(path[0]) || path[1] != ':' || (path.Length > 2 && path[2] != '\\'))
            {
                return $"'{localPath}' is not an absolute local path (C:\\folder).";
            }

            var parts = path.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            var invalid = System.IO.Path.GetInvalidFileNameChars();
            if (parts.Any(part => part.IndexOfAny(invalid) >= 0 || part.Trim().Length == 0))
            {
                return $"The local path '{localPath}' contains invalid characters.";
            }

            Drive = char.ToUpperInvariant(path[0]) + ":";
            Folders = parts;
            return null;
        }
    }
}
