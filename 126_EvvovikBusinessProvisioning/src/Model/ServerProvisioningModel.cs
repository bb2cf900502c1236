/*
 * Holds the settings a server provisioning run works with as a mutable property bag: paths,
 * database and service accounts, ports, media shares, backup schedule, migration state and version
 * data. Three members compute their value. The two fast-path getters read through MediaShare and
 * SecureMediaShare, and TargetS4Version parses the target version string from VersionInfo, so
 * those sources must be assigned before those members are read. Every other property just stores
 * what callers set.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Model
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    /// <summary>
    /// There is no constructor, so every property starts at its type default: null for references
    /// and nullables, 0 for numbers, false for flags, and DateTime.MinValue for the timestamp.
    /// </summary>
    public class ServerProvisioningModel
    {
        public int AppServiceUriSslPort { get; set; }
        public bool CerecFolderFound { get; set; }
        public string CurrentWindowsUser { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServerSeedPassword { get; set; }
        public string DatabaseServerSeedUserName { get; set; }
        public bool DatabaseServerUseIntegratedSecurity { get; set; }
        /// <summary>
        /// Nullable backup settings distinguish "not set" (null) from an explicit value such as 0.
        /// </summary>
        public int? DbBackupIntervalHours { get; set; }
        public int? DbBackupRetentionDays { get; set; }
        public string DbBackupShare { get; set; }
        public TimeSpan? DbBackupTime { get; set; }
        public string DefaultDrive { get; set; }
        public bool GeneratePreviewImages { get; set; }
        public int HighSecuredAppServicesPort { get; set; }
        public bool ImportDemoData { get; set; }
        public string XgInstallLocation { get; set; }
        public string InstallLocation { get; set; }
        public bool IsMigrationRestart { get; set; }
        public string LegacyDatabaseName { get; set; }
        public string LicenseKey { get; set; }
        public MediaShare MediaShare { get; set; }

        /// <summary>
        /// Recomputed on each read and throws NullReferenceException while MediaShare is null.
        /// </summary>
        public string MediaShareFastPath
        {
            get { return MediaShare.FastPath; }
        }

        public MediaShareFolderValidationInfo MediaShareFolderValidationInfo { get; set; }
        public double MediaShareRequiredFreeDiskSpace { get; set; }
        public MigrationStatus MigrationStatus { get; set; }
        public ProvisioningMode ProvisioningMode { get; set; }
        public string RabbitMqServerName { get; set; }
        public string RabbitMqServerServiceName { get; set; }
        public int RabbitMqServicePort { get; set; }
        public int RestartSidexisRestServiceTimeOutInSec { get; set; }
        public int RestartSqlServerInstanceTimeoutInSeconds { get; set; }
        public int RemoteShareCheckTimeOutInSec { get; set; }
        public string S4AdminPassword { get; set; }
        public int SecuredDataServicesPort { get; set; }
        public MediaShare SecureMediaShare { get; set; }

        /// <summary>
        /// Like MediaShareFastPath, this throws while SecureMediaShare is null.
        /// </summary>
        public string SecureMediaShareFastPath
        {
            get { return SecureMediaShare.FastPath; }
        }

        public double SecureMediaShareRequiredFreeDiskSpace { get; set; }
        public Guid ServerJobId { get; set; }
        public string ServerSetupSource { get; set; }
        public int ServiceDiscoveryMulticastPort { get; set; }
        public int ServiceRegistrationMulticastPort { get; set; }
        public int ServiceUninstallTimeOutInSec { get; set; }
        public string ServiceUriHostName { get; set; }
        public int ServiceUriPort { get; set; }
        public int ServiceUriSslPort { get; set; }
        public string SqlServer { get; set; }
        public bool SqlServerInstanceDetectionSucceeded { get; set; }
        public string SqlServerInstanceName { get; set; }
        /// <summary>
        /// Stored as an int here, while the legacy client uninstall model assigns its port of the
        /// same name an invariant-culture string.
        /// </summary>
        public int SqlServerInstancePort { get; set; }
        public string SqlServerSeedAdminUserName { get; set; }
        public string SqlServerSeedAdminUserPassword { get; set; }
        public int StopSidexisRestServiceTimeOutInSec { get; set; }

        /// <summary>
        /// Builds a new Version on every read. For example, "4.3.1" gives Major 4, Minor 3, Build 1
        /// and Revision -1. Text with one component or non-numeric parts makes the Version
        /// constructor throw, and a null VersionInfo throws as well.
        /// </summary>
        public Version TargetS4Version
        {
            get { return new Version(VersionInfo.TargetVersionDescriptor.Version); }
        }

        public VersionInfo VersionInfo { get; set; }
        public string VirtualHost { get; set; }
        public string WindowsServiceName { get; set; }
        public string WindowsServicePassword { get; set; }
        public string WindowsServiceUserName { get; set; }
        public ServiceRestartDescriptor WindowsServiceRestartDescriptor { get; set; }
        public DateTime WizardStartTimeStamp { get; set; }
        public string XGBackupFilePath { get; set; }
        public string XgMasterDataPath { get; set; }
        /// <summary>
        /// Starts as null rather than empty, so readers must handle both.
        /// </summary>
        public ICollection<AnalyzedProvisioningJobDescriptorInfo> ServerProvisioningDescriptorsToDelete { get; set; }
        public UserCredentials S4DbUserCredentials { get; set; }
        public UserCredentials S4DbAdminCredentials { get; set; }
        public UserCredentials S4DbServiceCredentials { get; set; }
        public DuplicatePatients DuplicatePatients { get; set; }
        /// <summary>
        /// Typed as a string rather than a flag, so its content is whatever the assigning step
        /// writes.
        /// </summary>
        public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }
        public bool IsPopulateRemoteMediaShareNeeded { get; set; }
    }
}
