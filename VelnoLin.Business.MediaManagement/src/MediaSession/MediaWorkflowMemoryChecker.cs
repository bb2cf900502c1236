using System;
using System.Diagnostics;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Whether the process has the memory to take media in: the same rule the workspaces open media by.
    /// </summary>
    public class MediaWorkflowMemoryChecker : IMediaWorkflowMemoryChecker
    {
        public bool IsEnoughMemoryAvailableToImportMedia(long sizeInBytes)
        {
            return sizeInBytes <= GetAvailableMemoryInBytes();
        }

        /// <summary>
        /// The bytes the process can still use. A 64 bit process is not limited by its address
        /// space; a 32 bit one has 2 GB of which its private bytes are in use.
        /// </summary>
        internal static long GetAvailableMemoryInBytes()
        {
            if (Environment.Is64BitProcess)
            {
                return long.MaxValue;
            }

            const long addressSpace32Bit = 2L * 1024 * 1024 * 1024;
            using (var process = Process.GetCurrentProcess())
            {
                return Math.Max(0, addressSpace32Bit - process.PrivateMemorySize64);
            }
        }
    }
}
