using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Fundamentals.ApplicationManagement.Utilities
{
    public static class DirectoryInfoExtensions
    {
        private static readonly string[] _X86Names = { "x86", "win-x86" };
        private static readonly string[] _X64Names = { "x64", "amd64", "win-x64" };

        /// <summary>
        /// The subfolders of the directory (only the direct ones for TopDirectoryOnly, all nested
        /// ones for AllDirectories) that are meant for the processor architecture of this process.
        /// </summary>
        public static IEnumerable<DirectoryInfo> YieldApplicableDirectories(this DirectoryInfo directory, SearchOption searchOption)
        {
            return directory.EnumerateDirectories("*", searchOption)
                            .Where(subDirectory => subDirectory.IsProcessorArchitectureMatching(null));
        }

        /// <summary>
        /// A folder named after an architecture (x86, x64, amd64) matches only that architecture;
        /// any other folder matches every architecture. A null architecture stands for the one of
        /// the current process.
        /// </summary>
        public static bool IsProcessorArchitectureMatching(this DirectoryInfo directory, ProcessorArchitecture? architecture)
        {
            var current = architecture ?? (Environment.Is64BitProcess ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86);
            var name = directory.Name;

            if (_X86Names.Contains(name, StringComparer.OrdinalIgnoreCase))
                return current == ProcessorArchitecture.X86;

            if (_X64Names.Contains(name, StringComparer.OrdinalIgnoreCase))
                return current == ProcessorArchitecture.Amd64 || current == ProcessorArchitecture.IA64;

            return true;
        }
    }
}
