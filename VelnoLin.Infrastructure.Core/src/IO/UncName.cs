using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// A parsed UNC path "\\host\share\folder...".
    /// </summary>
    public class UncName
    {
        /// <param name="uncPath">The path to parse.</param>
        /// <param name="noThrow">When true an invalid path sets <see cref="IsValid"/> false and <see cref="ErrorMessage"/>;
        /// otherwise it throws an <see cref="ArgumentException"/>.</param>
        public UncName(string uncPath, bool noThrow)
        {
            // Parse fills the name parts only when it succeeds, so after an error HostName and
            // ShareName stay null and Folders stays empty.
            var error = Parse(uncPath);
            if (error != null)
            {
                if (!noThrow)
                {
                    throw new ArgumentException(error, nameof(uncPath));
                }

                // ErrorMessage is set only on the no-throw path; IsValid reads it.
                ErrorMessage = error;
            }
        }

        public bool IsValid => ErrorMessage == null;

        public string ErrorMessage { get; }

        public string HostName { get; private set; }

        public string ShareName { get; private set; }

        public IEnumerable<string> Folders { get; private set; } = Enumerable.Empty<string>();

        /// <summary>"\\host\share".</summary>
        public string SharePath => IsValid ? $@"\\{HostName}\{ShareName}" : null;

        /// <summary>"\\host\share\folder..." without a trailing separator.</summary>
        public string FolderFullPath => IsValid ? string.Join(@"\", new[] { SharePath }.Concat(Folders)) : null;

        /// <summary>
        /// May resolve the host name over DNS.
        /// </summary>
        public bool IsOnLocalHost => IsValid && NetworkHostHandler.IsOnLocalHost(HostName);

        public override string ToString()
        {
            // An invalid path gives an empty string, never null.
            return FolderFullPath ?? string.Empty;
        }

        private string Parse(string uncPath)
        {
            if (string.IsNullOrWhiteSpace(uncPath))
            {
                return "No UNC path was given.";
            }

            // Forward slashes count as separators, so "//srv/data" parses like "\\srv\data".
            var path = uncPath.Trim().Replace('/', '\\');
            // "\\?\" device paths start with two backslashes but are rejected.
            if (!path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith(@"\\?\", StringComparison.Ordinal))
            {
                return $"'{uncPath}' is not a UNC path (\\\\host\\share).";
            }

            // Empty entries drop doubled or trailing separators: "\\srv\\data\a\" gives host
            // "srv", share "data", folders ["a"].
            var parts = path.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return $"The UNC path '{uncPath}' has no share name.";
            }

            var invalid = System.IO.Path.GetInvalidFileNameChars();
            // Parts made only of spaces are rejected as well.
            if (parts.Any(part => part.IndexOfAny(invalid) >= 0 || part.Trim().Length == 0))
            {
                return $"The UNC path '{uncPath}' contains invalid characters.";
            }

            HostName = parts[0];
            ShareName = parts[1];
            Folders = parts.Skip(2).ToArray();
            return null;
        }
    }
}
