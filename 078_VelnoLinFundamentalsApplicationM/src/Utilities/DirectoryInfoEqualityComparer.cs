using System;
using System.Collections.Generic;
using System.IO;

namespace VelnoLin.Fundamentals.ApplicationManagement.Utilities
{
    /// <summary>
    /// Treats two DirectoryInfo objects as equal when they name the same folder: full paths are
    /// compared without trailing separators and without regard to case.
    /// </summary>
    public class DirectoryInfoEqualityComparer : IEqualityComparer<DirectoryInfo>
    {
        public bool Equals(DirectoryInfo x, DirectoryInfo y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return string.Equals(Normalize(x), Normalize(y), StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(DirectoryInfo obj)
        {
            return obj is null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Normalize(obj));
        }

        private static string Normalize(DirectoryInfo directory)
        {
            return directory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
