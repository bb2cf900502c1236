using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Utilities
{
    /// <summary>
    /// Connects to a network share with given credentials through the Windows networking API
    /// (mpr.dll), so the open dialog can list a UNC path the user is not yet logged on to.
    /// </summary>
    internal static class PinvokeWindowsNetworking
    {
        private const int NoError = 0;
        /// <summary>
        /// The share is connected as a disk resource, which is the type needed to list its folders
        /// and files.
        /// </summary>
        private const int ResourceTypeDisk = 0x1;

        /// <summary>
        /// Only these codes have their own text. Any other code gets the generic message with its
        /// number.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorTexts = new Dictionary<int, string>
        {
            { 5, "Access denied." },
            { 53, "The network path was not found." },
            { 66, "The network resource type is not correct." },
            { 67, "The network name cannot be found." },
            { 85, "The local device name is already in use." },
            { 86, "The specified network password is not correct." },
            { 87, "The parameter is incorrect." },
            { 487, "Attempt to access invalid address." },
            { 1200, "The specified device name is invalid." },
            { 1203, "The network location cannot be reached." },
            { 1204, "The specified network provider name is invalid." },
            { 1208, "An extended error has occurred." },
            { 1219, "Multiple connections to a server or shared resource by the same user, using more than one user name, are not allowed." },
            { 1222, "The network is not present or not started." },
            { 1223, "The operation was canceled by the user." },
            { 1326, "The user name or password is incorrect." },
            { 2202, "The specified username is invalid." },
        };

        /// <summary>
        /// Connects to the share with the given credentials, without prompting the user.
        /// </summary>
        /// <returns>Null on success, otherwise a text describing the error.</returns>
        internal static string ConnectToRemote(string remoteUnc, string username, string password)
        {
            var netResource = new NetResource
            {
                dwType = ResourceTypeDisk,
                lpRemoteName = remoteUnc,
            };

            int result;
            try
            {
                // A zero owner window and zero flags mean no credential prompt and no connection
                // remembered past logoff. No local name or access buffer is asked for, so the
                // share stays reachable only by its UNC path. The password comes before the user
                // name, as in the native signature.
                result = NativeMethods.WNetUseConnection(IntPtr.Zero, netResource, password, username, 0, null, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                return "Network connections are not supported on this system.";
            }

            return result == NoError ? null : GetErrorText(result);
        }

        private static string GetErrorText(int errorNumber)
        {
            return ErrorTexts.TryGetValue(errorNumber, out string text)
                ? text
                : $"Error {errorNumber} while connecting to the network path.";
        }

        /// <summary>
        /// The sequential layout and this field order must match the native NETRESOURCE structure,
        /// or the remote name is read from the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class NetResource
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        private static class NativeMethods
        {
            /// <summary>
            /// The CharSet matches the one on NetResource, so the strings in the structure and the
            /// arguments go to the same entry point with the same encoding.
            /// </summary>
            [DllImport("mpr.dll", CharSet = CharSet.Auto)]
            internal static extern int WNetUseConnection(
                IntPtr hwndOwner,
                NetResource lpNetResource,
                string lpPassword,
                string lpUserId,
                int dwFlags,
                string lpAccessName,
                IntPtr lpBufferSize,
                IntPtr lpResult);
        }
    }
}
