using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Helper
{
    /// <summary>
    /// Resolves a <see cref="KnownFolder"/> to its current path through the Windows shell
    /// (SHGetKnownFolderPath), so redirected folders such as Downloads are found.
    /// </summary>
    public static class KnownFolders
    {
        private static readonly Dictionary<KnownFolder, Guid> KnownFolderGuids = new Dictionary<KnownFolder, Guid>
        {
            { KnownFolder.Desktop, new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641") },
            { KnownFolder.Documents, new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7") },
            { KnownFolder.Downloads, new Guid("374DE290-123F-4565-9164-39C4925E467B") },
            { KnownFolder.Pictures, new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB") },
        };

        /// <summary>
        /// Gets the path of the known folder for the current user.
        /// </summary>
        /// <exception cref="ExternalException">The shell could not resolve the folder.</exception>
        public static string GetPath(KnownFolder knownFolder)
        {
            int result = NativeMethods.SHGetKnownFolderPath(KnownFolderGuids[knownFolder], 0, IntPtr.Zero, out IntPtr pathPointer);
            try
            {
                if (result != 0)
                {
                    throw new ExternalException($"The path of the known folder {knownFolder} could not be retrieved.", result);
                }

                return Marshal.PtrToStringUni(pathPointer);
            }
            finally
            {
                // The shell allocates the string even on some failures; it is freed in every case.
                if (pathPointer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pathPointer);
                }
            }
        }

        private static class NativeMethods
        {
            [DllImport("shell32.dll")]
            internal static extern int SHGetKnownFolderPath(
                [MarshalAs(UnmanagedType.LPStruct)] Guid rfid,
                uint dwFlags,
                IntPtr hToken,
                out IntPtr ppszPath);
        }
    }
}
