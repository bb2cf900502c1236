/*
 * Checks whether this client's configured target version matches the version reported by the
 * maintenance server. The public entry point reads the client version from provisioning settings
 * and requests the server version, passing a retry cycle and a maximum wait. It then compares the
 * two versions and turns the outcome into a result carrying both versions, a mismatch flag, an
 * error flag and a description. The two timings are static and are set once by the static
 * constructor.
 */
using System;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Services.MaintenanceService.Client;
using Sidexis3G.Maintenance.Configuration;



namespace Sidexis3G.Maintenance.CompatibilityChecker
{
    public abstract class VersionCompatibilityVerifier
    {
        #region Fields
        /// <summary>
        /// Both timings are assigned only in the static constructor and are passed unchanged to the
        /// server version request.
        /// </summary>
        private static readonly TimeSpan _minimumRetryCycleTime;
        private static readonly TimeSpan _maximumWaitPeriod;
        #endregion

        #region Methods
        /// <summary>
        /// Runs synchronously in a fixed order: client settings first, then the server request,
        /// then the comparison.
        /// </summary>
        public static VersionCompatibilityVerificationResult VerifyVersionCompatibility()
        {
            var clientVersionSettings = GetClientTargetVersionSettings();
            var clientVersion = clientVersionSettings.Version;
            var serverVersion = GetServerVersion();
            var versionCompareResult = VersionCompatibilityCompareLogic.SafelyCompareVersions(clientVersion, serverVersion);
            return EvaluateVersionCompareResult(versionCompareResult);
        }
        #endregion

        #region Helpers
        private static VersionCompatibilityVerificationResult EvaluateVersionCompareResult(Object versionCompareResult)
        {
            // The argument is cast to VersionCompareResult for each field, so any other type
            // raises InvalidCastException.
            var clientVersion = ((VersionCompareResult)versionCompareResult).ClientVersion;
            var serverVersion = ((VersionCompareResult)versionCompareResult).ServerVerion;
            var versionCompare = ((VersionCompareResult)versionCompareResult).VersionCompare;

            // Only equal versions clear the mismatch flag. A newer server is the only mismatch not
            // marked as a verification error, while a newer client, invalid versions and unknown
            // values set both flags.
            switch (versionCompare)
            {
                case VersionCompare.VersionsAreEqual:
                    return new VersionCompatibilityVerificationResult(compatibilityMismatch: false, clientVersion, serverVersion, verificationError: false, unlocalizedDescription: "Client is up to date.");
                case VersionCompare.ClientIsNewer:
                    return new VersionCompatibilityVerificationResult(compatibilityMismatch:true, clientVersion, serverVersion, verificationError: true, unlocalizedDescription: "Client is newer than server. Server update is required.");
                case VersionCompare.ServerIsNewer:
                    return new VersionCompatibilityVerificationResult(compatibilityMismatch: true, clientVersion, serverVersion, verificationError: false, unlocalizedDescription: "Server is newer than client. Client update is required.");
                case VersionCompare.AnyVersionIsInvalid:
                    return new VersionCompatibilityVerificationResult(compatibilityMismatch: true, clientVersion, serverVersion, verificationError: true, unlocalizedDescription: "Some determined version info is invalid.");
                default:
                    return new VersionCompatibilityVerificationResult(compatibilityMismatch: true, clientVersion, serverVersion, verificationError: true, unlocalizedDescription: "Invalid verification result.");
            }
        }

        private static TargetVersionSettings GetClientTargetVersionSettings()
        {
            return new TargetVersionSettingsProvider().GetSettings();
        }

        private static String GetServerVersion()
        {
            var maintenanceManagerLight = MaintenanceManagerLightFactory.CreateMaintenanceManagerLight();
            return maintenanceManagerLight.GetServerVersionWithRetryTimeout(_minimumRetryCycleTime, _maximumWaitPeriod);
        }
        #endregion

        /// <summary>
        /// Runs once before first use of the class. A configured value of 60 gives a 60 s maximum
        /// wait alongside the fixed 5 s retry cycle.
        /// </summary>
        static VersionCompatibilityVerifier()
        {
            _minimumRetryCycleTime = TimeSpan.FromSeconds(5);
            _maximumWaitPeriod = TimeSpan.FromSeconds(ClientMaintenanceSettingsSection.Settings.MaxRetryPeriodServerVersionCheckInSeconds);
        }
    }
}
