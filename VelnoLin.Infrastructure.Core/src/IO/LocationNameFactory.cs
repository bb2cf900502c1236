using System;
using System.IO;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// A file or folder location: a UNC path ("\\host\share\...") or a local path.
    /// </summary>
    public class LocationName
    {
        internal LocationName(string fullName, bool isUncPath, bool isOnLocalHost)
        {
            FullName = fullName;
            IsUncPath = isUncPath;
            IsOnLocalHost = isOnLocalHost;
        }

        public string FullName { get; }

        public bool IsUncPath { get; }

        /// <summary>Whether the location is on this machine (every local path; a UNC path whose host is this machine).</summary>
        public bool IsOnLocalHost { get; }

        public override string ToString() => FullName;
    }

    public static class LocationNameFactory
    {
        /// <summary>
        /// The location of <paramref name="path"/>; an invalid path throws unless <paramref name="noThrow"/>, which gives null.
        /// </summary>
        public static LocationName CreateValidLocationName(string path, bool noThrow)
        {
            if (!string.IsNullOrWhiteSpace(path) && path.StartsWith(@"\\", StringComparison.Ordinal))
            {
                var unc = new UncName(path, true);
                if (unc.IsValid)
                {
                    return new LocationName(unc.FolderFullPath, true, unc.IsOnLocalHost);
                }

                return noThrow ? null : throw new ArgumentException(unc.ErrorMessage, nameof(path));
            }

            var local = new LocalPathName(path, true);
            if (local.IsValid)
            {
                return new LocationName(Path.GetFullPath(path), false, true);
            }

            return noThrow ? null : throw new ArgumentException($"'{path}' is no valid location.", nameof(path));
        }
    }
}
