using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// Files below the media share: where a path relative to the share lies, how a file is replaced, how much space
    /// the share has left.
    /// </summary>
    internal static class MediaShareFiles
    {
        private static readonly char[] Separators = { '\\', '/' };

        /// <summary>
        /// The full path of <paramref name="relativePath"/> (segments separated by \ or /) below <paramref name="root"/>;
        /// a path that is empty, names a drive or leaves the root ("..") is an error.
        /// </summary>
        public static string Combine(string root, string relativePath, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(root))
                throw new InvalidOperationException("The media share has no path.");

            if (string.IsNullOrWhiteSpace(relativePath))
                throw new ArgumentException("A path relative to the media share is needed.", parameterName);

            var segments = relativePath.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0 || segments.Contains("..") || relativePath.IndexOf(':') >= 0)
                throw new ArgumentException($"The path '{relativePath}' must stay within the media share.", parameterName);

            return Path.Combine(root, string.Join(Path.DirectorySeparatorChar.ToString(), segments));
        }

        /// <summary>
        /// Writes the file through <paramref name="write"/> into a temporary file next to it, which then takes the
        /// place of the former file; a failed write leaves the former file as it was.
        /// </summary>
        public static async Task ReplaceAsync(string path, Func<Stream, Task> write)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temporaryPath = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            try
            {
                using (var file = new FileStream(temporaryPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    await write(file).ConfigureAwait(false);
                }

                if (System.IO.File.Exists(path))
                    System.IO.File.Replace(temporaryPath, path, null);
                else
                    System.IO.File.Move(temporaryPath, path);
            }
            finally
            {
                if (System.IO.File.Exists(temporaryPath))
                    System.IO.File.Delete(temporaryPath);
            }
        }

        /// <summary>Writes the file as <see cref="ReplaceAsync"/> does, synchronously.</summary>
        public static void Replace(string path, Action<Stream> write)
        {
            ReplaceAsync(path, stream =>
            {
                write(stream);
                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The bytes the caller may still write to the volume of <paramref name="path"/> (a UNC path included).
        /// </summary>
        public static ulong AvailableFreeSpace(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                if (!GetDiskFreeSpaceEx(path, out var freeBytesAvailable, out _, out _))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), $"The free space of '{path}' could not be read.");

                return freeBytesAvailable;
            }

            // Elsewhere the volume is the mounted drive whose root is the longest start of the path.
            var fullPath = Path.GetFullPath(path);
            var drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && fullPath.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
            if (drive == null)
                throw new IOException($"No volume holds '{path}'.");

            return (ulong)drive.AvailableFreeSpace;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes);
    }
}
