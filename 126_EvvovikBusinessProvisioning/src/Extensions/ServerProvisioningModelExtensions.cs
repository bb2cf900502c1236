/*
 * Moves server provisioning settings between the ServerProvisioningModel and the types around it.
 * InitWithDefaultValues fills a model with fixed defaults and freshly generated values. PopulateBy
 * overlays values found by environment detection onto part of those fields.
 * ToServerProvisioningRestartDto and CopyTo convert the model to and from a restart DTO,
 * converting nested shares, credentials, descriptors and the restart config on the way. The last
 * group derives a SQL Server instance description and entered/historical seed credentials from the
 * model and passes them on to build master database descriptors.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
using Evvovik.Business.Provisioning.Configuration.Provider;
using Evvovik.Business.Provisioning.Configuration.Settings;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment;
using Evvovik.Business.Provisioning.Global;
using Evvovik.Business.Provisioning.Helpers;
using Evvovik.Business.Provisioning.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using DatabaseDescriptor = VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor;
using SqlServerInstanceCredentialsInfo = VelnoLin.Infrastructure.DatabaseManagement.SqlServer.SqlServerInstanceCredentialsInfo;
using SqlServerInstanceInfo = VelnoLin.Infrastructure.DatabaseManagement.SqlServer.SqlServerInstanceInfo;

namespace Evvovik.Business.Provisioning.Extensions
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    /// <summary>
    /// Defines extensions for <see cref="ServerProvisioningModel"/>.
    /// </summary>
    public static class ServerProvisioningModelExtensions
    {
        /// <summary>
        /// Copies the values of the given <see cref="ServerProvisioningRestartDto"/> to the given <paramref name="targetModel"/> (deep copy).
        /// </summary>
        public static ServerProvisioningModel CopyTo(this ServerProvisioningRestartDto source, ServerProvisioningModel targetModel)
        {
            // Both arguments are checked before any assignment, so a null argument leaves the
            // target untouched.
            Assert.AssertNotNull(source, nameof(source));
            Assert.AssertNotNull(targetModel, nameof(targetModel));

            // The property list matches the one in ToServerProvisioningRestartDto field for field;
            // a property added to the model and DTO must be added to both methods, or it is lost
            // across a restart. VersionInfo is not carried, so the target keeps its own.
            targetModel.AppServiceUriSslPort = source.AppServiceUriSslPort;
            targetModel.CerecFolderFound = source.CerecFolderFound;
            targetModel.CurrentWindowsUser = source.CurrentWindowsUser;
            targetModel.DatabaseName = source.DatabaseName;
            targetModel.DatabaseServerSeedPassword = source.DatabaseServerSeedPassword;
            targetModel.DatabaseServerSeedUserName = source.DatabaseServerSeedUserName;
            targetModel.DatabaseServerUseIntegratedSecurity = source.DatabaseServerUseIntegratedSecurity;
            targetModel.DbBackupIntervalHours = source.DbBackupIntervalHours;
            targetModel.DbBackupRetentionDays = source.DbBackupRetentionDays;
            targetModel.DbBackupShare = source.DbBackupShare;
            targetModel.DbBackupTime = source.DbBackupTime;
            targetModel.DefaultDrive = source.DefaultDrive;
            targetModel.GeneratePreviewImages = source.GeneratePreviewImages;
            targetModel.HighSecuredAppServicesPort = source.HighSecuredAppServicesPort;
            targetModel.ImportDemoData = source.ImportDemoData;
            targetModel.InstallLocation = source.InstallLocation;
            targetModel.IsMigrationRestart = source.IsMigrationRestart;
            targetModel.LegacyDatabaseName = source.LegacyDatabaseName;
            targetModel.LicenseKey = source.LicenseKey;
            // Media shares travel as DTOs and are turned back into MediaShare objects here;
            // SecureMediaShare goes the same way below.
            targetModel.MediaShare = source.MediaShare.ToMediaShare();
            targetModel.PublicMediaShareWasLocatedOnRootOfDrive = source.PublicMediaShareWasLocatedOnRootOfDrive;
            targetModel.MediaShareRequiredFreeDiskSpace = source.MediaShareRequiredFreeDiskSpace;
            targetModel.MigrationStatus = source.MigrationStatus;
            targetModel.ProvisioningMode = source.ProvisioningMode;
            targetModel.RabbitMqServerName = source.RabbitMqServerName;
            targetModel.RabbitMqServerServiceName = source.RabbitMqServerServiceName;
            targetModel.RabbitMqServicePort = source.RabbitMqServicePort;
            targetModel.RestartSidexisRestServiceTimeOutInSec = source.RestartSidexisRestServiceTimeOutInSec;
            targetModel.RestartSqlServerInstanceTimeoutInSeconds = source.RestartSqlServerInstanceTimeoutInSeconds;
            targetModel.S4AdminPassword = source.S4AdminPassword;
            targetModel.SecuredDataServicesPort = source.SecuredDataServicesPort;
            targetModel.SecureMediaShare = source.SecureMediaShare.ToMediaShare();
            targetModel.SecureMediaShareRequiredFreeDiskSpace = source.SecureMediaShareRequiredFreeDiskSpace;
            targetModel.ServerJobId = source.ServerJobId;
            targetModel.ServerSetupSource = source.ServerSetupSource;
            targetModel.ServiceDiscoveryMulticastPort = source.ServiceDiscoveryMulticastPort;
            targetModel.ServiceRegistrationMulticastPort = source.ServiceRegistrationMulticastPort;
            targetModel.ServiceUninstallTimeOutInSec = source.ServiceUninstallTimeOutInSec;
            targetModel.ServiceUriHostName = source.ServiceUriHostName;
            targetModel.ServiceUriPort = source.ServiceUriPort;
            targetModel.ServiceUriSslPort = source.ServiceUriSslPort;
            targetModel.SqlServer = source.SqlServer;
            targetModel.SqlServerInstanceDetectionSucceeded = source.SqlServerInstanceDetectionSucceeded;
            targetModel.SqlServerInstanceName = source.SqlServerInstanceName;
            targetModel.SqlServerInstancePort = source.SqlServerInstancePort;
            targetModel.SqlServerSeedAdminUserName = source.SqlServerSeedAdminUserName;
            targetModel.SqlServerSeedAdminUserPassword = source.SqlServerSeedAdminUserPassword;
            targetModel.StopSidexisRestServiceTimeOutInSec = source.StopSidexisRestServiceTimeOutInSec;
            targetModel.VirtualHost = source.VirtualHost;
            targetModel.WindowsServiceName = source.WindowsServiceName;
            targetModel.WindowsServicePassword = source.WindowsServicePassword;
            targetModel.WindowsServiceUserName = source.WindowsServiceUserName;
            // The DTO stores a restart config, and the model stores a ServiceRestartDescriptor
            // rebuilt from it.
            targetModel.WindowsServiceRestartDescriptor = source.WindowsServiceRestartConfig.ToServiceRestartDescriptor();
            targetModel.WizardStartTimeStamp = source.WizardStartTimeStamp;
            targetModel.XGBackupFilePath = source.XGBackupFilePath;
            targetModel.XgInstallLocation = source.XgInstallLocation;
            targetModel.XgMasterDataPath = source.XgMasterDataPath;
            // ToArray materializes the converted descriptors, so the model gets its own array
            // rather than a lazy sequence over the DTO's data.
            targetModel.ServerProvisioningDescriptorsToDelete = source.ServerProvisioningDescriptorsToDelete.ToAnalyzedProvisioningJobDescriptorInfo().ToArray();
            targetModel.RemoteShareCheckTimeOutInSec = source.RemoteShareCheckTimeOutInSec;
            // All three credential sets are converted from their DTO form and not shared with the
            // source.
            targetModel.S4DbUserCredentials = source.S4DbUserCredentials.ToUserCredentials();
            targetModel.S4DbAdminCredentials = source.S4DbAdminCredentials.ToUserCredentials();
            targetModel.S4DbServiceCredentials = source.S4DbServiceCredentials.ToUserCredentials();
            targetModel.IsPopulateRemoteMediaShareNeeded = source.IsPopulateRemoteMediaShareNeeded;
            targetModel.DuplicatePatients = source.DuplicatePatients.ToDuplicatePatientsInfo();

            return targetModel;
        }

        /// <summary>
        /// Initializes the given <paramref name="serverModel"/> with default values.
        /// </summary>
        public static ServerProvisioningModel InitWithDefaultValues(this ServerProvisioningModel serverModel)
        {
            // A null model is rejected before the settings provider is created.
            Assert.AssertNotNull(serverModel, nameof(serverModel));

            // Settings are loaded on every call and are used only to configure the VersionInfo
            // assigned further down.
            var settings = new ServerProvisioningModelSettingsProvider().GetSettings();

            var versionInfo = new VersionInfo();
            versionInfo.Configure(settings.VersionInfoSettings);

            // A new Guid on each call gives each freshly initialized model its own job id;
            // PopulateBy and CopyTo later replace it with a detected or restored one.
            serverModel.ServerJobId = Guid.NewGuid();
            // The six service ports are consecutive, 42927 to 42932; the two multicast ports that
            // follow are set separately.
            serverModel.ServiceUriPort = 42927;
            serverModel.ServiceUriSslPort = 42928;
            serverModel.AppServiceUriSslPort = 42929;
            serverModel.SecuredDataServicesPort = 42930;
            serverModel.HighSecuredAppServicesPort = 42931;
            serverModel.RabbitMqServicePort = 42932;
            serverModel.ServiceDiscoveryMulticastPort = 9050;
            serverModel.ServiceRegistrationMulticastPort = 2222;
            // Throws ProvisioningException when the current Windows identity cannot be determined,
            // so initialization fails before the model is complete.
            serverModel.CurrentWindowsUser = GetCurrentWindowsUser().Name;
            serverModel.DatabaseName = "SIDEXIS";
            // Defaults to integrated security; the seed user is set, but no seed password is,
            // until PopulateBy or the user supplies one.
            serverModel.DatabaseServerUseIntegratedSecurity = true;
            serverModel.DatabaseServerSeedUserName = "sa";
            serverModel.DatabaseServerSeedPassword = null;
            serverModel.DbBackupIntervalHours = 24;
            // The backup time is a time of day, 22 hours, combined with a 24-hour interval and
            // 7-day retention.
            serverModel.DbBackupTime = new TimeSpan(22, 00, 00);
            serverModel.DbBackupRetentionDays = 7;
            serverModel.LegacyDatabaseName = "PDATA_SQLEXPRESS";
            serverModel.MediaShare = MediaShare.Empty;
            serverModel.SecureMediaShare = MediaShare.Empty;
            serverModel.ProvisioningMode = ProvisioningMode.FirstInstallation;
            // The machine name is the default host for the message broker, the service URI and the
            // SQL Server, so a fresh model points every endpoint at the local machine.
            serverModel.RabbitMqServerName = Environment.MachineName;
            serverModel.RabbitMqServerServiceName = "RabbitMq";
            serverModel.RestartSqlServerInstanceTimeoutInSeconds = 60;
            serverModel.ServiceUriHostName = Environment.MachineName;
            serverModel.RestartSidexisRestServiceTimeOutInSec = 90;
            serverModel.StopSidexisRestServiceTimeOutInSec = 60;
            serverModel.ServiceUninstallTimeOutInSec = 90;
            serverModel.SqlServer = Environment.MachineName;
            // Marks instance detection as not yet successful; PopulateBy copies in the detected
            // result.
            serverModel.SqlServerInstanceDetectionSucceeded = false;
            serverModel.SqlServerInstanceName = "SIDEXIS_SQL";
            serverModel.SqlServerInstancePort = 42916;
            serverModel.SqlServerSeedAdminUserName = "sa";
            serverModel.VersionInfo = versionInfo;
            serverModel.WindowsServiceName = "SidexisRestService";
            serverModel.WindowsServiceUserName = "sidexis4service";
            // Must come after WindowsServiceName is assigned, because the descriptor reads the
            // name at this point; moved above it, the descriptor would carry the model's previous
            // name.
            serverModel.WindowsServiceRestartDescriptor = new ServiceRestartDescriptor(serverModel.WindowsServiceName, 0, Sidexis4ServiceGlobalInfo.WindowsServiceRestartDelayValues);
            // Starts with an empty, non-null list, so CopyTo and ToServerProvisioningRestartDto
            // can convert it without a null check.
            serverModel.ServerProvisioningDescriptorsToDelete = new List<AnalyzedProvisioningJobDescriptorInfo>();
            serverModel.DuplicatePatients = DuplicatePatients.Empty;
            serverModel.RemoteShareCheckTimeOutInSec = 90;
            // The three database credential sets all come from SqlUserCredentialsGenerator with
            // the same seed argument; the service credentials use the Get method rather than
            // Generate.
            serverModel.S4DbUserCredentials = SqlUserCredentialsGenerator.GenerateS4DbUserCredentials("<credentials-seed>");
            serverModel.S4DbAdminCredentials = SqlUserCredentialsGenerator.GenerateS4DbAdminCredentials("<credentials-seed>");
            serverModel.S4DbServiceCredentials = SqlUserCredentialsGenerator.GetS4DbServiceCredentials("<credentials-seed>");

            return serverModel;
        }

        /// <summary>
        /// Populates the given serverModel by given environment detection info data.
        /// </summary>
        public static ServerProvisioningModel PopulateBy(this ServerProvisioningModel serverModel, InstallationEnvironmentDetectionInfo environmentDetectionInfo)
        {
            // Both arguments are checked before any field is overwritten.
            Assert.AssertNotNull(serverModel, nameof(serverModel));
            Assert.AssertNotNull(environmentDetectionInfo, nameof(environmentDetectionInfo));

            // Only the detected subset is copied. Fields such as DatabaseName, WindowsServiceName,
            // the timeouts and the three credential sets keep whatever InitWithDefaultValues or
            // earlier code set.
            serverModel.AppServiceUriSslPort = environmentDetectionInfo.AppServiceUriSslPort;
            serverModel.CerecFolderFound = environmentDetectionInfo.CerecFolderFound;
            serverModel.DatabaseServerSeedUserName = environmentDetectionInfo.DatabaseServerSeedUserName;
            serverModel.DatabaseServerSeedPassword = environmentDetectionInfo.DatabaseServerSeedPassword;
            // The entered admin password is seeded with the detected historical password, so
            // ToSqlServerInstanceCredentialsInfo initially reports the same password as both
            // entered and historical.
            serverModel.SqlServerSeedAdminUserPassword = environmentDetectionInfo.DatabaseServerSeedPassword;
            serverModel.DbBackupIntervalHours = environmentDetectionInfo.DbBackupIntervalHours;
            serverModel.DbBackupRetentionDays = environmentDetectionInfo.DbBackupRetentionDays;
            serverModel.DbBackupShare = environmentDetectionInfo.DbBackupShare;
            serverModel.DbBackupTime = environmentDetectionInfo.DbBackupTime;
            serverModel.HighSecuredAppServicesPort = environmentDetectionInfo.HighSecuredAppServicesPort;
            serverModel.MediaShare = environmentDetectionInfo.MediaShare;
            serverModel.SecureMediaShare = environmentDetectionInfo.SecureMediaShare;
            serverModel.PublicMediaShareWasLocatedOnRootOfDrive = environmentDetectionInfo.PublicMediaShareWasLocatedOnRootOfDrive;
            // The detection info names this ServerProvisioningMode; it feeds the model's single
            // ProvisioningMode.
            serverModel.ProvisioningMode = environmentDetectionInfo.ServerProvisioningMode;
            serverModel.RabbitMqServerName = environmentDetectionInfo.RabbitMqServerName;
            serverModel.RabbitMqServerServiceName = environmentDetectionInfo.RabbitMqServerServiceName;
            serverModel.RabbitMqServicePort = environmentDetectionInfo.RabbitMqServicePort;
            serverModel.RestartSqlServerInstanceTimeoutInSeconds = environmentDetectionInfo.RestartSqlServerInstanceTimeoutInSeconds;
            serverModel.SecuredDataServicesPort = environmentDetectionInfo.SecuredDataServicesPort;
            // Replaces the Guid from InitWithDefaultValues with the job id found by detection.
            serverModel.ServerJobId = environmentDetectionInfo.ServerJobId;
            serverModel.ServiceDiscoveryMulticastPort = environmentDetectionInfo.ServiceDiscoveryMulticastPort;
            serverModel.ServiceRegistrationMulticastPort = environmentDetectionInfo.ServiceRegistrationMulticastPort;
            serverModel.ServiceUriHostName = environmentDetectionInfo.ServiceUriHostName;
            serverModel.ServiceUriPort = environmentDetectionInfo.ServiceUriPort;
            serverModel.ServiceUriSslPort = environmentDetectionInfo.ServiceUriSslPort;
            serverModel.SqlServer = environmentDetectionInfo.SqlServer;
            serverModel.SqlServerInstanceDetectionSucceeded = environmentDetectionInfo.SqlServerInstanceDetectionSucceeded;
            serverModel.SqlServerInstanceName = environmentDetectionInfo.SqlServerInstanceName;
            serverModel.SqlServerInstancePort = environmentDetectionInfo.SqlServerInstancePort;
            serverModel.DuplicatePatients = environmentDetectionInfo.DuplicatePatients;
            
            return serverModel;
        }

        /// <summary>
        /// Converts the given source model <see cref="ServerProvisioningModel"/> to an <see cref="ServerProvisioningRestartDto"/>.
        /// </summary>
        public static ServerProvisioningRestartDto ToServerProvisioningRestartDto(this ServerProvisioningModel sourceModel)
        {
            // Only the source needs checking, since a new DTO is always built.
            Assert.AssertNotNull(sourceModel, nameof(sourceModel));

            // The inverse of CopyTo: nested values are converted to DTO form, e.g. media shares
            // via ToMediaShareDto and the restart descriptor via ToServiceRestartConfigDto. The
            // descriptor list is materialized with ToArray so the DTO does not hold a lazy
            // sequence over the model.
            return new ServerProvisioningRestartDto
            {
                AppServiceUriSslPort = sourceModel.AppServiceUriSslPort,
                CerecFolderFound = sourceModel.CerecFolderFound,
                CurrentWindowsUser = sourceModel.CurrentWindowsUser,
                DatabaseName = sourceModel.DatabaseName,
                DatabaseServerSeedPassword = sourceModel.DatabaseServerSeedPassword,
                DatabaseServerSeedUserName = sourceModel.DatabaseServerSeedUserName,
                DatabaseServerUseIntegratedSecurity = sourceModel.DatabaseServerUseIntegratedSecurity,
                DbBackupIntervalHours = sourceModel.DbBackupIntervalHours,
                DbBackupRetentionDays = sourceModel.DbBackupRetentionDays,
                DbBackupShare = sourceModel.DbBackupShare,
                DbBackupTime = sourceModel.DbBackupTime,
                DefaultDrive = sourceModel.DefaultDrive,
                GeneratePreviewImages = sourceModel.GeneratePreviewImages,
                HighSecuredAppServicesPort = sourceModel.HighSecuredAppServicesPort,
                ImportDemoData = sourceModel.ImportDemoData,
                InstallLocation = sourceModel.InstallLocation,
                IsMigrationRestart = sourceModel.IsMigrationRestart,
                LegacyDatabaseName = sourceModel.LegacyDatabaseName,
                LicenseKey = sourceModel.LicenseKey,
                MediaShare = sourceModel.MediaShare.ToMediaShareDto(),
                PublicMediaShareWasLocatedOnRootOfDrive = sourceModel.PublicMediaShareWasLocatedOnRootOfDrive,
                MediaShareRequiredFreeDiskSpace = sourceModel.MediaShareRequiredFreeDiskSpace,
                MigrationStatus = sourceModel.MigrationStatus,
                ProvisioningMode = sourceModel.ProvisioningMode,
                RabbitMqServerName = sourceModel.RabbitMqServerName,
                RabbitMqServerServiceName = sourceModel.RabbitMqServerServiceName,
                RabbitMqServicePort = sourceModel.RabbitMqServicePort,
                RestartSidexisRestServiceTimeOutInSec = sourceModel.RestartSidexisRestServiceTimeOutInSec,
                RestartSqlServerInstanceTimeoutInSeconds = sourceModel.RestartSqlServerInstanceTimeoutInSeconds,
                S4AdminPassword = sourceModel.S4AdminPassword,
                SecuredDataServicesPort = sourceModel.SecuredDataServicesPort,
                SecureMediaShare = sourceModel.SecureMediaShare.ToMediaShareDto(),
                SecureMediaShareRequiredFreeDiskSpace = sourceModel.SecureMediaShareRequiredFreeDiskSpace,
                ServerJobId = sourceModel.ServerJobId,
                ServerSetupSource = sourceModel.ServerSetupSource,
                ServiceDiscoveryMulticastPort = sourceModel.ServiceDiscoveryMulticastPort,
                ServiceRegistrationMulticastPort = sourceModel.ServiceRegistrationMulticastPort,
                ServiceUninstallTimeOutInSec = sourceModel.ServiceUninstallTimeOutInSec,
                ServiceUriHostName = sourceModel.ServiceUriHostName,
                ServiceUriPort = sourceModel.ServiceUriPort,
                ServiceUriSslPort = sourceModel.ServiceUriSslPort,
                SqlServer = sourceModel.SqlServer,
                SqlServerInstanceDetectionSucceeded = sourceModel.SqlServerInstanceDetectionSucceeded,
                SqlServerInstanceName = sourceModel.SqlServerInstanceName,
                SqlServerInstancePort = sourceModel.SqlServerInstancePort,
                SqlServerSeedAdminUserName = sourceModel.SqlServerSeedAdminUserName,
                SqlServerSeedAdminUserPassword = sourceModel.SqlServerSeedAdminUserPassword,
                StopSidexisRestServiceTimeOutInSec = sourceModel.StopSidexisRestServiceTimeOutInSec,
                VirtualHost = sourceModel.VirtualHost,
                WindowsServiceName = sourceModel.WindowsServiceName,
                WindowsServicePassword = sourceModel.WindowsServicePassword,
                WindowsServiceUserName = sourceModel.WindowsServiceUserName,
                WindowsServiceRestartConfig = sourceModel.WindowsServiceRestartDescriptor.ToServiceRestartConfigDto(),
                WizardStartTimeStamp = sourceModel.WizardStartTimeStamp,
                XGBackupFilePath = sourceModel.XGBackupFilePath,
                XgInstallLocation = sourceModel.XgInstallLocation,
                XgMasterDataPath = sourceModel.XgMasterDataPath,
                ServerProvisioningDescriptorsToDelete = sourceModel.ServerProvisioningDescriptorsToDelete.ToAnalyzedProvisioningJobDescriptorDto().ToArray(),
                RemoteShareCheckTimeOutInSec = sourceModel.RemoteShareCheckTimeOutInSec,
                S4DbUserCredentials = sourceModel.S4DbUserCredentials.ToUserCredentialsDto(),
                S4DbAdminCredentials = sourceModel.S4DbAdminCredentials.ToUserCredentialsDto(),
                S4DbServiceCredentials = sourceModel.S4DbServiceCredentials.ToUserCredentialsDto(),
                DuplicatePatients = sourceModel.DuplicatePatients.ToDuplicatePatientsRestartDto(),
                IsPopulateRemoteMediaShareNeeded = sourceModel.IsPopulateRemoteMediaShareNeeded
            };
        }

        /// <summary>
        /// Creates a list of <see cref="DatabaseDescriptor"/> for the database database actual SQL Server instance.
        /// The list contains all valid possible <see cref="DatabaseDescriptor"/> which a given by the 
        /// entered and historical saved credentials provided by the given <paramref name="serverProvisioningModel"/>.
        /// </summary>
        /// <param name="serverProvisioningModel">The server provisioning model.</param>
        /// <returns>A list of <see cref="DatabaseDescriptor"/>.</returns>
        public static IReadOnlyCollection<DatabaseDescriptorInfo> CreateSeedSysAdminMasterDatabaseDescriptorCandidates(this ServerProvisioningModel serverProvisioningModel)
        {
            // The instance (server, instance name, port) and both credential pairs are taken from
            // the model's current values at call time, so later edits to the model do not affect a
            // list already returned.
            var sqlServerInstanceInfo = serverProvisioningModel.ToSqlServerInstanceInfo();
            var credentials = serverProvisioningModel.ToSqlServerInstanceCredentialsInfo();

            // Choosing which credential combinations become candidates is left to the
            // SqlServerInstanceInfo extension; this method only assembles its inputs.
            return sqlServerInstanceInfo.CreateSeedSysAdminMasterDatabaseDescriptorCandidates(credentials);
        }

        /// <summary>
        /// Creates a <see cref="DatabaseDescriptor"/> (master) for the given <see cref="SqlServerInstanceInfo"/>.
        /// The validity is primarily calculated by the entered credentials auf the actual SQL Server instance.
        /// </summary>
        /// <param name="serverProvisioningModel">The server provisioning model.</param>
        /// <returns>The master <see cref="DatabaseDescriptor"/>.</returns>
        public static DatabaseDescriptor CreateEnteredSeedSysAdminMasterDatabaseDescriptor(this ServerProvisioningModel serverProvisioningModel)
        {
            // Uses the same two inputs as the candidate method, but asks only for the descriptor
            // built from the entered credentials.
            var sqlServerInstanceInfo = serverProvisioningModel.ToSqlServerInstanceInfo();
            var credentials = serverProvisioningModel.ToSqlServerInstanceCredentialsInfo();
            // The helper returns a wrapper; only its DatabaseDescriptor is passed back to the
            // caller.
            return sqlServerInstanceInfo.CreateEnteredSeedSysAdminMasterDatabaseDescriptor(credentials).DatabaseDescriptor;
        }

        /// <summary>
        /// Gets a <see cref="SqlServerInstanceInfo"/> from the actual SQL Server instance configaration properties ob the <paramref name="serverProvisioningModel"/>.
        /// </summary>
        /// <remarks>
        /// The configuration properties are <see cref="ServerProvisioningModel.SqlServer"/>, <see cref="ServerProvisioningModel.SqlServerInstanceName"/> and <see cref="ServerProvisioningModel.SqlServerInstancePort"/>.
        /// </remarks>
        /// <param name="serverProvisioningModel">The server provisioning model.</param>
        /// <returns>A <see cref="SqlServerInstanceInfo"/>.</returns>
        public static SqlServerInstanceInfo ToSqlServerInstanceInfo(this ServerProvisioningModel serverProvisioningModel)
        {
            // Built directly from the three model properties, with no validation, so empty or
            // default values pass through to the instance description.
            return new SqlServerInstanceInfo(serverProvisioningModel.SqlServer, serverProvisioningModel.SqlServerInstanceName, serverProvisioningModel.SqlServerInstancePort);
        }

        /// <summary>
        /// Gets a <see cref="SqlServerInstanceCredentialsInfo"/> from the SQL Server configaration properties ob the <paramref name="serverProvisioningModel"/>.
        /// </summary>
        /// <remarks>
        /// The configuration properties are <see cref="ServerProvisioningModel.SqlServerSeedAdminUserName"/>, <see cref="ServerProvisioningModel.SqlServerSeedAdminUserPassword"/>,
        /// <see cref="ServerProvisioningModel.DatabaseServerSeedUserName"/> and <see cref="ServerProvisioningModel.DatabaseServerSeedPassword"/>.
        /// </remarks>
        /// <param name="serverProvisioningModel">The server provisioning model.</param>
        /// <returns>A <see cref="SqlServerInstanceCredentialsInfo"/>.</returns>
        public static SqlServerInstanceCredentialsInfo ToSqlServerInstanceCredentialsInfo(this ServerProvisioningModel serverProvisioningModel)
        {
            // Entered credentials come from the SqlServerSeedAdmin* properties, and historical
            // ones from the DatabaseServerSeed* properties. After PopulateBy, the two passwords
            // are equal until one of them is changed.
            return new SqlServerInstanceCredentialsInfo
            {
                EnteredSeedUserName = serverProvisioningModel.SqlServerSeedAdminUserName,
                EnteredSeedPassword = serverProvisioningModel.SqlServerSeedAdminUserPassword,
                HistoricalSeedUserName = serverProvisioningModel.DatabaseServerSeedUserName,
                HistoricalSeedPassword = serverProvisioningModel.DatabaseServerSeedPassword,
            };
        }

        /// <summary>
        /// Wraps WindowsIdentity.GetCurrent so that a missing identity surfaces as a
        /// ProvisioningException rather than a null that fails later.
        /// </summary>
        private static WindowsIdentity GetCurrentWindowsUser()
        {
            var windowsIdentity = WindowsIdentity.GetCurrent();
            
            // A null identity is turned into a ProvisioningException here, so
            // InitWithDefaultValues never reads Name from null.
            if (windowsIdentity == null)
            {
                throw new ProvisioningException("Unable to determine current windows user.");
            }

            return windowsIdentity;
        }
    }
}
