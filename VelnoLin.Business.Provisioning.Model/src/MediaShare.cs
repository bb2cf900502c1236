using System;
using System.Linq;
using System.Text.RegularExpressions;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// A media share: its UNC path and, when known, the local folder it shares.
    /// </summary>
    public class MediaShare
    {
        /// <summary>The component code of media share errors.</summary>
        public const int ComponentCode = -104;

        /// <summary>
        /// A letter or digit first, then up to 254 letters, digits, hyphens or dots, so at most 255
        /// characters. "srv-01.lan" matches, but "_srv" and "-srv" do not.
        /// </summary>
        private static readonly Regex HostNameRegex = new Regex(@"^[A-Za-z0-9][A-Za-z0-9\-\.]{0,254}$", RegexOptions.Compiled);

        private MediaShare(UncName uncPath, LocalPathName localPath, MediaShareErrorCode errorCode, string errorMessage)
        {
            // Null parts are replaced by empty ones, so UncPath and LocalPath are never null and
            // FastPath reads them without checks.
            UncPath = uncPath ?? new UncName(null, true);
            LocalPath = localPath ?? LocalPathName.Empty;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        /// <summary>No media share given.</summary>
        public static MediaShare Empty => new MediaShare(null, null, MediaShareErrorCode.NotSpecified, "No media share is specified.");

        public UncName UncPath { get; }

        public LocalPathName LocalPath { get; }

        public MediaShareErrorCode ErrorCode { get; }

        /// <summary>
        /// Only ErrorCode None counts as valid. Every factory that sets None also leaves
        /// ErrorMessage null.
        /// </summary>
        public bool IsValid => ErrorCode == MediaShareErrorCode.None;

        public string ErrorMessage { get; }

        /// <summary>
        /// Pairs the fixed component code -104 with the error code as an integer, for example -104
        /// with (int)ShareNameNotSpecified.
        /// </summary>
        public ErrorDescriptor ErrorDescriptor => new ErrorDescriptor(ComponentCode, (int)ErrorCode);

        /// <summary>
        /// The local folder when the share is on this machine and its folder is known, otherwise the UNC path.
        /// </summary>
        public string FastPath => LocalPath.IsValid && (!UncPath.IsValid || UncPath.IsOnLocalHost) ? LocalPath.FolderFullPath : UncPath.ToString();

        /// <summary>
        /// A share "\\host\share[\folder...]" given by its UNC path; its local folder is not known.
        /// </summary>
        public static MediaShare FromUncPath(string uncPath)
        {
            // Null, empty and whitespace-only input gives Empty with code NotSpecified, not a
            // parse error.
            if (string.IsNullOrWhiteSpace(uncPath))
            {
                return Empty;
            }

            var uncName = new UncName(uncPath, true);
            if (!uncName.IsValid)
            {
                // Classifies the failure. If nothing is left after the leading slashes, as with
                // "\\" or " // ", no server was given. Otherwise the share part is taken as
                // missing.
                var trimmed = uncPath.Trim().TrimStart('\\', '/');
                var code = trimmed.Length == 0 ? MediaShareErrorCode.RemoteServerNotSpecified : MediaShareErrorCode.UncShareNameNotSpecified;
                // The invalid UncName is kept so that callers can still see what was entered.
                return new MediaShare(uncName, null, code, uncName.ErrorMessage);
            }

            return new MediaShare(uncName, null, MediaShareErrorCode.None, null);
        }

        /// <summary>
        /// A share of the local folder <paramref name="localPath"/> on this machine, named <paramref name="shareName"/>.
        /// </summary>
        public static MediaShare FromLocalPath(string localPath, string shareName)
        {
            if (string.IsNullOrWhiteSpace(localPath))
            {
                return Empty;
            }

            // Any path that fails the LocalPathName check is reported as LocalPathIsRelative,
            // whatever the reason.
            var localPathName = new LocalPathName(localPath, true);
            if (!localPathName.IsValid)
            {
                return new MediaShare(null, localPathName, MediaShareErrorCode.LocalPathIsRelative, localPathName.ErrorMessage);
            }

            if (string.IsNullOrWhiteSpace(shareName))
            {
                return new MediaShare(null, localPathName, MediaShareErrorCode.ShareNameNotSpecified, "No share name is specified.");
            }

            // The share is named on this machine: machine PC01 and share " Media " give
            // \\PC01\Media. Only surrounding whitespace is removed from the share name.
            var uncName = new UncName($@"\\{Environment.MachineName}\{shareName.Trim()}", true);
            if (!uncName.IsValid)
            {
                // The machine name comes from the environment, so an invalid UNC built here is
                // reported as a share name problem.
                return new MediaShare(uncName, localPathName, MediaShareErrorCode.ShareNameNotSpecified, uncName.ErrorMessage);
            }

            return new MediaShare(uncName, localPathName, MediaShareErrorCode.None, null);
        }

        /// <summary>
        /// The share <paramref name="shareName"/> on <paramref name="hostName"/>.
        /// </summary>
        public static MediaShare FromHostAndShareName(string hostName, string shareName)
        {
            if (string.IsNullOrWhiteSpace(hostName))
            {
                return new MediaShare(null, null, MediaShareErrorCode.RemoteServerNotSpecified, "No server is specified.");
            }

            // Whitespace and leading backslashes are removed so that "\\srv01" and "srv01" give
            // the same host. The check runs on the trimmed host, but the error message quotes the
            // input as given.
            var host = hostName.Trim().TrimStart('\\');
            if (!HostNameRegex.IsMatch(host))
            {
                return new MediaShare(null, null, MediaShareErrorCode.RemoteServerNameIsInvalid, $"'{hostName}' is not a valid server name.");
            }

            if (string.IsNullOrWhiteSpace(shareName))
            {
                return new MediaShare(null, null, MediaShareErrorCode.ShareNameNotSpecified, "No share name is specified.");
            }

            // Backslashes around the share name are dropped, so host srv01 and share "\Media\"
            // give \\srv01\Media.
            var uncName = new UncName($@"\\{host}\{shareName.Trim().Trim('\\')}", true);
            return uncName.IsValid
                ? new MediaShare(uncName, null, MediaShareErrorCode.None, null)
                : new MediaShare(uncName, null, MediaShareErrorCode.ShareNameNotSpecified, uncName.ErrorMessage);
        }

        public override string ToString()
        {
            // A valid share prints its FastPath and an invalid one prints its error message.
            return IsValid ? FastPath : ErrorMessage;
        }
    }
}
