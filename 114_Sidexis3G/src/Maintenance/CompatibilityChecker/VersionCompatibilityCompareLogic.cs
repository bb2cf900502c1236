using VelnoLin.Tools;
using System;
using Sidexis3G.Maintenance.SimpleRestClient;

namespace Sidexis3G.Maintenance.CompatibilityChecker
{
    public class VersionCompareResult
    {
        public VersionCompareResult(VersionCompare versionCompare, string clientVersion, string serverVerion)
        {
            VersionCompare = versionCompare;
            ClientVersion = clientVersion;
            ServerVerion = serverVerion;
        }

        public VersionCompare VersionCompare { get; }

        public string ClientVersion { get; }

        public string ServerVerion { get; }

    }

    /// <summary>
    /// Outcome of a client/server compatibility check plus a text for logs.
    /// </summary>
    public class VersionCompatibilityVerificationResult
    {
        public VersionCompatibilityVerificationResult(bool compatibilityMismatch, string clientVersion, string serverVersion, bool verificationError, string unlocalizedDescription)
        {
            ClientVersion = clientVersion;
            ServerVersion = serverVersion;
            CompatibilityMismatch = compatibilityMismatch;
            VerificationError = verificationError;
            UnlocalizedDescription = unlocalizedDescription;
        }

        public string ClientVersion { get; }

        public string ServerVersion { get; }

        /// <summary>
        /// True if there was a mismatch between client and server version numbers.
        /// </summary>
        public bool CompatibilityMismatch { get; }

        /// <summary>
        /// Implementation that is better to read positively
        /// </summary>
        public bool ClientIsCompatible => !CompatibilityMismatch;

        /// <summary>
        /// True of some error occured when verifying compatibility
        /// </summary>
        public bool VerificationError { get; }
        
        public string UnlocalizedDescription { get; }

        /// <summary>
        /// Gets the combined result of <see cref="CompatibilityMismatch"/> and <see cref="VerificationError"/>
        /// </summary>
        public bool ShouldTerminate =>
                CompatibilityMismatch &&
                VerificationError;

        public override string ToString()
        {
            // Example: "Mismatch. ClientVersion='1.2'. ServerVersion='1.3'"; a null description
            // leaves a leading ". ".
            return UnlocalizedDescription + ". " + 
                $"{nameof(ClientVersion)}='{ClientVersion}'. " +
                $"{nameof(ServerVersion)}='{ServerVersion}'";
        }
    }

    /// <summary>
    /// Holds only static helpers and cannot be instantiated.
    /// </summary>
    public abstract class VersionCompatibilityCompareLogic
    {
        /// <summary>
        /// Wraps the string parsing and comparing version-numbers of client and server.
        /// 
        /// Note: The real comparison logic is not inside this function.
        /// </summary>
        /// <param name="clientVersionString"></param>
        /// <param name="serverVersionString"></param>
        /// <returns></returns>
        public static VersionCompareResult SafelyCompareVersions(string clientVersionString, string serverVersionString)
        {
            // Never throws on malformed version text; bad input becomes AnyVersionIsInvalid
            // instead.
            var versionCompare = EvaluateVersionCompare(clientVersionString, serverVersionString);

            return new VersionCompareResult(versionCompare, clientVersionString, serverVersionString);
        }

        private static VersionCompare EvaluateVersionCompare(string clientVersionString, string serverVersionString)
        {
            // Version.TryParse needs at least major.minor, so "5", empty or null fail; the server
            // string is not parsed when the client string already fails.
            if (Version.TryParse(clientVersionString, out var clientVersion) &&
                Version.TryParse(serverVersionString, out var serverVersion))
            {
                var compareResult = clientVersion.CompareToGiven(serverVersion,
                    VersionCompare.ServerIsNewer,
                    VersionCompare.VersionsAreEqual,
                    VersionCompare.ClientIsNewer);
                return compareResult;
            }

            // Reached when either string fails to parse.
            return VersionCompare.AnyVersionIsInvalid;
        }
    }
}
