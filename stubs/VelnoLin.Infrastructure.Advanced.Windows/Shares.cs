// Stand-in for the Windows share management of VelnoLin.Infrastructure.Advanced and VelnoLin.Infrastructure.Core
// (NetShareAdd/NetShareGetInfo/NetShareDel on this machine, share checks under other credentials), which needs
// Windows: the shares of this machine are kept in a table of this process (name to local folder); a share of another
// host is checked by reaching its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Infrastructure.Core.IO
{
    public static class ShareHandler
    {
        private static readonly Dictionary<string, string> LocalShares = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Shares <paramref name="localPath"/> on this machine as <paramref name="shareName"/> (replacing an earlier share).</summary>
        public static void CreateOrReplaceShare(string shareName, string localPath)
        {
            if (string.IsNullOrWhiteSpace(shareName)) throw new ArgumentException("The share name is empty.", nameof(shareName));
            if (!Directory.Exists(localPath)) throw new DirectoryNotFoundException($"The folder '{localPath}' to share does not exist.");
            lock (LocalShares)
                LocalShares[shareName] = Path.GetFullPath(localPath);
        }

        public static bool DeleteShare(string shareName)
        {
            lock (LocalShares)
                return LocalShares.Remove(shareName);
        }

        /// <summary>The local folder of a share of this machine; null when the host is another or the share does not exist.</summary>
        public static string GetLocalSharePath(string hostName, string shareName)
        {
            if (!NetworkHostHandler.IsOnLocalHost(hostName))
                return null;
            lock (LocalShares)
                return LocalShares.TryGetValue(shareName ?? string.Empty, out var path) ? path : null;
        }

        /// <summary>The local path of a UNC path on this machine (the share's folder and the folders below it).</summary>
        public static LocalPathName GetLocalPath(UncName uncName)
        {
            if (uncName == null || !uncName.IsValid) return LocalPathName.Empty;
            var sharePath = GetLocalSharePath(uncName.HostName, uncName.ShareName);
            if (sharePath == null) return LocalPathName.Empty;
            var path = sharePath;
            foreach (var folder in uncName.Folders)
                path = Path.Combine(path, folder);
            return new LocalPathName(path, true);
        }

        /// <summary>Whether the share of <paramref name="uncPath"/> exists, waiting at most <paramref name="timeoutInMs"/>.</summary>
        public static bool Exists(string uncPath, int timeoutInMs, CancellationToken cancellationToken)
        {
            var unc = new UncName(uncPath, true);
            if (!unc.IsValid) return false;
            if (unc.IsOnLocalHost)
                return GetLocalSharePath(unc.HostName, unc.ShareName) != null;

            var check = Task.Run(() => Directory.Exists(unc.SharePath), cancellationToken);
            return check.Wait(timeoutInMs, cancellationToken) && check.Result;
        }
    }
}

namespace VelnoLin.Infrastructure.Advanced.ShareManagement
{
    public static class ShareExistenceChecker
    {
        /// <summary>Whether the share exists, checked for the given account (here: under the account of this process).</summary>
        public static Task<bool> ExistsImpersonatedAsync(UserCredentials credentials, string uncPath, int timeoutInMs, CancellationToken cancellationToken)
        {
            if (credentials == null) throw new ArgumentNullException(nameof(credentials));
            return Task.Run(() => ShareHandler.Exists(uncPath, timeoutInMs, cancellationToken), cancellationToken);
        }
    }
}
