using System;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// The media shares the provisioning proposes: the public share PDATA and the secure share PDATA_SECURE, on this
    /// machine (in a folder of a drive, or beside a given public share) or on a remote host.
    /// </summary>
    public static class MediaShareFactory
    {
        public const string PublicShareName = "PDATA";

        public const string SecureShareName = "PDATA_SECURE";

        public static MediaShare CreatePublicMediaShareFromUnc(string uncPath) => MediaShare.FromUncPath(uncPath);

        public static MediaShare CreateSecureMediaShareFromUnc(string uncPath) => MediaShare.FromUncPath(uncPath);

        public static MediaShare CreateRemoteMediaShare(string hostName) => MediaShare.FromHostAndShareName(hostName, PublicShareName);

        public static MediaShare CreateRemoteSecureMediaShare(string hostName) => MediaShare.FromHostAndShareName(hostName, SecureShareName);

        /// <summary>A public share of this machine on <paramref name="localPath"/>.</summary>
        public static MediaShare CreateLocalMediaShare(string localPath) => MediaShare.FromLocalPath(localPath, PublicShareName);

        /// <summary>The secure share of this machine, by its share name.</summary>
        public static MediaShare CreateLocalSecureMediaShare() => MediaShare.FromHostAndShareName(Environment.MachineName, SecureShareName);

        /// <summary>A secure share of this machine in the folder beside the public share's folder (PDATA_SECURE next to PDATA).</summary>
        public static MediaShare CreateLocalSecureMediaShareFromPublicMediaShare(MediaShare publicMediaShare)
        {
            if (publicMediaShare == null || !publicMediaShare.LocalPath.IsValid)
            {
                return MediaShare.Empty;
            }

            var folders = publicMediaShare.LocalPath.Folders.ToList();
            var parent = string.Join(@"\", new[] { publicMediaShare.LocalPath.Drive }.Concat(folders.Take(folders.Count - 1)));
            return MediaShare.FromLocalPath(parent + @"\" + SecureShareName, SecureShareName);
        }

        /// <summary>The default public share on a drive ("D:" gives D:\PDATA).</summary>
        public static MediaShare CreateDefaultLocalMediaShare(string driveLetter) => MediaShare.FromLocalPath(OnDrive(driveLetter, PublicShareName), PublicShareName);

        /// <summary>The default secure share on a drive ("D:" gives D:\PDATA_SECURE).</summary>
        public static MediaShare CreateDefaultLocalSecureMediaShare(string driveLetter) => MediaShare.FromLocalPath(OnDrive(driveLetter, SecureShareName), SecureShareName);

        /// <summary>
        /// The share of a stored path: a UNC path as it is, a local path shared under <paramref name="shareDescription"/>'s
        /// default name; the error message tells why the share is not valid, else it is null.
        /// </summary>
        public static MediaShare TryCreateMediaShare(string path, string shareDescription, out string errorMessage)
        {
            MediaShare share;
            if (string.IsNullOrWhiteSpace(path))
            {
                share = MediaShare.Empty;
            }
            else if (path.Trim().StartsWith(@"\\", StringComparison.Ordinal))
            {
                share = MediaShare.FromUncPath(path);
            }
            else
            {
                var isSecure = shareDescription != null && shareDescription.IndexOf("Secure", StringComparison.OrdinalIgnoreCase) >= 0;
                share = MediaShare.FromLocalPath(path, isSecure ? SecureShareName : PublicShareName);
            }

            errorMessage = share.IsValid ? null : $"{shareDescription}: {share.ErrorMessage}";
            return share;
        }

        private static string OnDrive(string driveLetter, string folder)
        {
            var drive = string.IsNullOrWhiteSpace(driveLetter) ? "C:" : driveLetter.Trim().TrimEnd('\\', '/');
            return drive + @"\" + folder;
        }
    }
}
