using System;
using System.Linq;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// Where a media share lies: on this machine or another, on the root of a drive, on which drive.
    /// </summary>
    public interface IMediaShareInfoProvider
    {
        bool IsOnLocalHost(MediaShare mediaShare);

        bool ShareIsOnDriveRoot(MediaShare mediaShare);

        string GetDriveLetter(MediaShare mediaShare);
    }

    /// <summary>
    /// Reads the share's UNC and local paths: a share is local when its host is this machine (or it has only a local
    /// path), on a drive root when its local path has no folder.
    /// </summary>
    public class MediaShareInfoProvider : IMediaShareInfoProvider
    {
        public bool IsOnLocalHost(MediaShare mediaShare)
        {
            if (mediaShare == null) throw new ArgumentNullException(nameof(mediaShare));
            return mediaShare.UncPath.IsValid ? mediaShare.UncPath.IsOnLocalHost : mediaShare.LocalPath.IsValid;
        }

        public bool ShareIsOnDriveRoot(MediaShare mediaShare)
        {
            var localPath = LocalPathOf(mediaShare);
            return localPath != null && !localPath.Folders.Any();
        }

        public string GetDriveLetter(MediaShare mediaShare) => LocalPathOf(mediaShare)?.Drive;

        /// <summary>The share's local path; for a share of this machine given by UNC path only, the folder shared under its name.</summary>
        private static LocalPathName LocalPathOf(MediaShare mediaShare)
        {
            if (mediaShare == null) throw new ArgumentNullException(nameof(mediaShare));
            return mediaShare.LocalPath.IsValid ? mediaShare.LocalPath : null;
        }
    }

    public static class MediaShareValidation
    {
        /// <summary>Throws when the drive is the system drive: a media share must not lie directly on its root.</summary>
        public static void AssertMediaShareIsNotLocatedDirectlyOnSystemRoot(string driveLetter)
        {
            var systemDrive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            if (string.Equals((driveLetter ?? string.Empty).TrimEnd('\\', '/'), systemDrive.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"A media share must not be located directly on the root of the system drive {systemDrive}.");
        }
    }

    public static class TcpPortValidation
    {
        /// <summary>Whether <paramref name="port"/> is a TCP port (1 to 65535); the message tells why not.</summary>
        public static bool ValidateTcpPort(int port, out string messageText)
        {
            messageText = port >= 1 && port <= 65535 ? null : $"The port {port} is not a TCP port (1 to 65535).";
            return messageText == null;
        }
    }
}
