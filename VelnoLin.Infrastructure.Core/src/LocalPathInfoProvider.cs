using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Tells whether a path lies on this machine and maps paths to local paths and drive letters.
    /// </summary>
    public static class LocalPathInfoProvider
    {
        /// <summary>
        /// True when <paramref name="path"/> lies on a local (not network-mapped) drive of this machine.
        /// With <paramref name="resolveLocalShares"/> a UNC path to a share of this machine
        /// (\\thismachine\share\...) counts as local too; other UNC paths never do. A null or empty
        /// path is not local.
        /// </summary>
        public static bool PathIsLocal(string path, bool resolveLocalShares)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            if (IsUncPath(path))
            {
                return resolveLocalShares && TryGetLocalPath(path) != null;
            }

            var root = TryGetDriveLetterFromLocalPath(path);
            if (root == null)
            {
                return false;
            }

            try
            {
                return new DriveInfo(root).DriveType != DriveType.Network;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The local form of <paramref name="path"/>: a rooted local path as it is, a UNC path to a share
        /// of this machine as the shared folder's local path; null for other machines' paths, unknown
        /// shares and null or empty input.
        /// </summary>
        public static string TryGetLocalPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            if (!IsUncPath(path))
            {
                return TryGetDriveLetterFromLocalPath(path) == null ? null : path;
            }

            var parts = path.TrimStart('\\', '/').Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !IsThisMachine(parts[0]))
            {
                return null;
            }

            var shareRoot = TryGetSharePath(parts[1]);
            if (shareRoot == null)
            {
                return null;
            }

            return parts.Length == 2 ? shareRoot : Path.Combine(new[] { shareRoot }.Concat(parts.Skip(2)).ToArray());
        }

        /// <summary>
        /// The drive root of a local path in the form <see cref="DriveInfo.Name"/> uses ("C:\"), or null
        /// when the path has no drive letter (relative, UNC, null or empty).
        /// </summary>
        public static string TryGetDriveLetterFromLocalPath(string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath) || localPath.Length < 2 || localPath[1] != ':' || !char.IsLetter(localPath[0]))
            {
                return null;
            }

            return char.ToUpperInvariant(localPath[0]) + @":\";
        }

        private static bool IsUncPath(string path)
        {
            return path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal);
        }

        private static bool IsThisMachine(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(host, ".", StringComparison.Ordinal) ||
                string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                var hostName = Dns.GetHostName();
                if (string.Equals(host, hostName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(host, Dns.GetHostEntry(hostName).HostName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                return IPAddress.TryParse(host, out var address) &&
                       (IPAddress.IsLoopback(address) || Dns.GetHostAddresses(hostName).Contains(address));
            }
            catch (Exception exception) when (exception is System.Net.Sockets.SocketException || exception is ArgumentException)
            {
                return false;
            }
        }

        private static string TryGetSharePath(string shareName)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Name, Path FROM Win32_Share"))
                using (var shares = searcher.Get())
                {
                    foreach (var share in shares.Cast<ManagementObject>())
                    {
                        using (share)
                        {
                            if (string.Equals(share["Name"] as string, shareName, StringComparison.OrdinalIgnoreCase))
                            {
                                var sharePath = share["Path"] as string;
                                return string.IsNullOrEmpty(sharePath) ? null : sharePath;
                            }
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is ManagementException || exception is System.Runtime.InteropServices.COMException ||
                                              exception is UnauthorizedAccessException || exception is PlatformNotSupportedException ||
                                              exception is TypeInitializationException)
            {
                // Shares cannot be read (no WMI): the share counts as unknown.
            }

            return null;
        }
    }
}
