using System;
using System.Runtime.InteropServices;

namespace VelnoLin.Fundamentals.ApplicationManagement.Native
{
    /// <summary>
    /// The kernel32 functions the resolver and the tracer call.
    /// </summary>
    internal static class Kernel32
    {
        [Flags]
        public enum DirectoryFlags : uint
        {
            /// <summary>
            /// Application folder, folders added through AddDllDirectory and System32.
            /// </summary>
            LOAD_LIBRARY_SEARCH_DEFAULT_DIRS = 0x00001000
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetDefaultDllDirectories(DirectoryFlags directoryFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr AddDllDirectory(string newDirectory);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AllocConsole();
    }
}
