/*
 * Holds the settings for provisioning a server and turns them into request objects for each
 * provisioning step. Those settings cover the SQL Server instance, database logins, service ports,
 * the public and secure media shares, the Windows service account and the backup schedule. The
 * constructor fills in defaults. UpdateFrom then reads the prerequisites response and picks first
 * installation, repair, update or XG migration; the matching Prepare method overwrites the
 * defaults with fixed values or with values from the earlier provisioning record. Wizard steps
 * read and write parts of the model through paired Get...StateData and UpdateModel methods. Every
 * Get...Request method reads the shared properties at the moment it is called, and
 * GetPersistJobDataRequest writes the record that repair and update later read back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Installation.Common.Extensions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Configuration;
using Evvovik.Business.Provisioning.Configuration.Settings;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using Evvovik.Business.Provisioning.StateData;
using Evvovik.Installation.Common;

namespace Evvovik.Business.Provisioning.Model
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    /// <summary>
    /// Implements IConfigurable so that Configure can pass version settings into VersionInfo. Most
    /// state sits in properties with protected or private setters. Those properties change only
    /// through UpdateFrom, the Prepare methods and the UpdateModel overloads, apart from the few
    /// properties with public setters.
    /// </summary>
    public class LegacyServerProvisioningModel : IConfigurable<ServerProvisioningModelSettings>
    {
        /// <summary>
        /// default instance name
        /// </summary>
        public const string DEFAULT_SQLSERVER_INSTANCENAME = "SIDEXIS_SQL";

        /// <summary>
        /// default port
        /// </summary>
        protected const int DEFAULT_DB_PORT = 42916;

        /// <summary>
        /// Copied into RestartSqlServerInstanceTimeoutInSeconds by InitWithDefaultValues and passed
        /// on unchanged by GetLocalSqlServerInstanceTcpPortAdjustmentRequest.
        /// </summary>
        protected const int DefaultRestartSqlServerInstanceTimeoutInSeconds = 60;

        /// <summary>
        /// Static readonly, so each of these three host defaults holds the machine name read once
        /// when the type is initialised. Database host, message broker host and service host all
        /// default to the local machine.
        /// </summary>
        protected static readonly string DefaultDbHostName = Environment.MachineName;

        protected static readonly string DefaultRabbitMqServerHostName = Environment.MachineName;

        protected static readonly string DefaultServiceHostName = Environment.MachineName;

        /// <summary>
        /// Used for both free-space properties when PopulateMediaShareStepSection has no settings
        /// or no value. The unit is whatever that setting uses.
        /// </summary>
        private const double MediaShareRequiredFreeDiskSpaceFallback = 10.0;

        /// <summary>
        /// Fallback previous version. PreviouslyInstalledS4VersionOrDefault returns 4.0.0 when no
        /// earlier version was detected, so the version comparisons treat that case as older than
        /// both thresholds below.
        /// </summary>
        private static Version _sidexis4V400 = new Version(4, 0, 0);

        /// <summary>
        /// Threshold for GetStationSpecificConfigurationFileDeployment. An update from any version
        /// below 4.3.2 copies LayoutConfiguration.xml. The comparison is strict, so 4.3.2 itself
        /// and later do not.
        /// </summary>
        private static Version _sidexis4V432 = new Version(4, 3, 2);

        /// <summary>
        /// Threshold for GetSqlServerLoginAdjustmentRequest. An update from below 4.4.1 still gets
        /// the two mandatory logins added; an update from 4.4.1 or later does not.
        /// </summary>
        private static Version _sidexis4V441 = new Version(4, 4, 1);
        
        /// <summary>
        /// Built in InitWithDefaultValues from the public blacklist and the secure mandatory list.
        /// Each Prepare method asks it for the validation info that matches the chosen mode. The
        /// constructor runs InitWithDefaultValues first, so the field is set before any Prepare
        /// method can use it.
        /// </summary>
        protected MediaShareFolderValidationInfoFactory MediaShareFolderValidationInfoFactory;

        /// <summary>
        /// Creates the master database descriptor.
        /// </summary>
        /// <param name="serverHostName">Name of the server host.</param>
        /// <param name="serverInstanceName">Name of the server instance.</param>
        /// <param name="sqlServerPort">The sql server port.</param>
        /// <param name="useIntegratedSecurity">Indicates that integrated security is used.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userPassword">The user password.</param>
        public DatabaseDescriptor GenerateMasterDatabaseDescriptor(string serverHostName, string serverInstanceName, int? sqlServerPort, bool useIntegratedSecurity, string userName = null, string userPassword = null)
        {
            // Builds a fresh descriptor aimed at the master database on each call.
            // CreateDatabaseMasterDatabaseDescriptor passes the seed credentials or integrated
            // security. PopulateDatabaseMasterDatabaseDescriptor forces SQL authentication with
            // the admin login. GetSqlServerLoginAdjustmentRequest passes the seed credentials with
            // the default instance name. A null port is handed to WithServerPort as it is.
            return new SqlServerDatabaseDescriptorBuilder()
                .WithServerHostName(serverHostName)
                .WithServerInstanceName(serverInstanceName)
                .WithServerPort(sqlServerPort)
                .WithMasterDatabaseName()
                .WithUseIntegratedSecurity(useIntegratedSecurity)
                .WithUserName(userName)
                .WithPassword(userPassword)
                .Build();
        }

        /// <summary>
        /// Updates from the specified prerequisites data.
        /// </summary>
        /// <param name="response">The prerequisites data.</param>
        public void UpdateFrom(IResponse<TransitionResponseData> response)
        {
            // Exceptions from the steps below are caught at the end of the method and reported
            // through the response instead of being thrown. Callers must therefore check
            // response.Succeeded.
            try
            {
                Assertion.NotNull(response, () => response);

                // The typed prerequisites payload drives every decision below. Assert checks it
                // before any model property is changed.
                RetrieveServerPrerequisitesResponseData responseData = response.GetTransitionResponseData<RetrieveServerPrerequisitesResponseData>();
                responseData.Assert();

                // A PostgreSQL database descriptor stops the method before a mode is chosen, so no
                // Prepare method runs and the model keeps its constructor defaults. A missing
                // environment or database descriptor does not match the pattern and falls through.
                if (responseData.EnvironmentDescriptor?.DatabaseDescriptor is { DatabaseSystem: DatabaseSystemName.PostgreSql })
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.NotSupported);
                    // ReSharper disable once UseStringInterpolation
                    response.AppendError("The database system is not supported. {0}", responseData.EnvironmentDescriptor.DatabaseDescriptor.ToString());
                    return;
                }

                // PreviouslyInstalledS4 is assigned before the error check, so an unsupported or
                // failing check leaves it null. A non-null descriptor means a supported earlier
                // version is installed.
                PreviouslyInstalledS4 = CheckWhetherPreviousVersionIsSupported(responseData, out string errorMessage, out string logMessage);

                // An unsupported previous version also ends the method here. No Prepare method is
                // called, so ProvisioningMode keeps whatever value it already had.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.InvalidOperation);
                    response.AppendError("Checking whether previous version is supported failed. {0}", errorMessage);
                    response.AppendInfo(logMessage);
                    return;
                }

                // Update is wanted exactly when a supported earlier version was found. Because
                // MustMigrate returns false when this flag is true, update takes priority over XG
                // migration.
                bool shouldUpdate = PreviouslyInstalledS4 != null;

                response.AppendInfo(logMessage);
                response.AppendInfo("Should update: '{0}'.", shouldUpdate);

                // logMessage is reused here, so the update-detection message has to be logged
                // before this call replaces it.
                bool mustMigrate = MustMigrate(responseData, shouldUpdate, out logMessage);

                response.AppendInfo(logMessage);
                response.AppendInfo("Must migrate: '{0}'.", mustMigrate);

                // Order of choice: update (or repair, when the stored record has the target
                // version and status Corrupted); then XG migration; then an existing record; then
                // first installation. An existing record fails on a version mismatch, is repaired
                // when Corrupted, and otherwise leads to first installation. Example: no supported
                // earlier version, XG installed, MigrationStatus null, so mustMigrate is true and
                // PrepareForXgMigration runs.
                if (shouldUpdate)
                {
                    if (responseData.ServerProvisioningJobDescriptor != null)
                    {
                        // Repair during an update needs both tests to hold: the stored version id
                        // equals the target and the job status is Corrupted. A record for the
                        // target version in any other status goes to PrepareForUpdate.
                        if (responseData.ServerProvisioningJobDescriptor.VersionId == VersionInfo.TargetVersionDescriptor.VersionId && responseData.ServerProvisioningJobDescriptor.JobStatus == JobStatus.Corrupted)
                        {
                            response.AppendInfo($"Repair detection: A server provisioning record has been found. Provisioning status is '{responseData.ServerProvisioningJobDescriptor.JobStatus}'. Version id '{responseData.ServerProvisioningJobDescriptor.VersionId}' matches the target version. Repair will be done.");
                            PrepareForRepair(response, responseData);
                        }
                        else
                        {
                            response.AppendInfo($"Repair detection: A server provisioning record has been found. Provisioning status is '{responseData.ServerProvisioningJobDescriptor.JobStatus}'. Version id: '{responseData.ServerProvisioningJobDescriptor.VersionId}'. Repair cannot be done.");
                            PrepareForUpdate(response, responseData);
                        }
                    }
                    else
                    {
                        // The mode is recorded as Update so the log line at the end reports it,
                        // but no Prepare method runs. ServerJobId therefore stays Guid.Empty and
                        // both shares stay MediaShare.Empty.
                        ProvisioningMode = ProvisioningMode.Update;

                        response.Succeeded = false;
                        response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.NotFound);
                        response.AppendError("Update is required but the server provisioning record is not available.");
                    }
                }
                else if (mustMigrate)
                {
                    // Reached only when no supported earlier S4 version exists and MustMigrate
                    // found XG with a missing or unsuccessful migration status.
                    PrepareForXgMigration(response, responseData);
                }
                else if (responseData.ServerProvisioningJobDescriptor != null)
                {
                    // A stored record whose version id differs from the target, with no earlier
                    // version to update from, cannot be repaired or updated. The response fails
                    // with FirstInstallation as the mode and no Prepare method runs.
                    if (responseData.ServerProvisioningJobDescriptor.VersionId != VersionInfo.TargetVersionDescriptor.VersionId)
                    {
                        ProvisioningMode = ProvisioningMode.FirstInstallation;

                        response.Succeeded = false;
                        response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.NotFound);
                        // ReSharper disable once StringLiteralTypo
                        response.AppendError($"The server provisioning record with version id '{responseData.ServerProvisioningJobDescriptor.VersionId}' does not match the current target version '{VersionInfo.TargetVersionDescriptor.VersionId}'. But no previous version to update has been detected.");
                    }
                    else if (responseData.ServerProvisioningJobDescriptor.JobStatus == JobStatus.Corrupted)
                    {
                        response.AppendInfo($"Repair detection: A server provisioning record has been found. The server provisioning status is '{responseData.ServerProvisioningJobDescriptor.JobStatus}'. Repair will be done.");
                        // Repair without an update candidate: the record matches the target
                        // version and is Corrupted.
                        PrepareForRepair(response, responseData);
                    }
                    else
                    {
                        response.AppendInfo($"Repair detection: A server provisioning record has been found. The server provisioning status is '{responseData.ServerProvisioningJobDescriptor.JobStatus}'. Repair cannot be done.");
                        // A record that matches the target version and is not Corrupted leads to a
                        // first installation. PrepareForFirstInstallation reuses the stored record
                        // id as ServerJobId, so the persisted job keeps its identity.
                        PrepareForFirstInstallation(response, responseData, out errorMessage);
                        // The out message comes from the free-drive search. It is only added as a
                        // warning and never fails the response; when no drive was found,
                        // PrepareForFirstInstallation has already chosen C:.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            response.AppendWarning(errorMessage);
                        }
                    }
                }
                else
                {
                    response.AppendInfo("Repair detection: No server provisioning record has been found. Repair cannot be done.");
                    // With no record at all, PrepareForFirstInstallation creates a new Guid for
                    // ServerJobId.
                    PrepareForFirstInstallation(response, responseData, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        response.AppendWarning(errorMessage);
                    }
                }

                // Logged on every path that does not return early, including paths where a Prepare
                // method set Succeeded to false.
                response.AppendInfo("Detected provisioning mode: '{0}'.", ProvisioningMode);
            }
            catch (Exception ex)
            {
                // The response is marked failed with an unknown error category, and the exception
                // is appended after the general message. Model properties changed before the
                // exception keep their new values.
                response.Succeeded = false;
                response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                response.AppendError($"Error on updating server provisioning model from prerequisites data.");
                response.AppendError(ex);
            }
        }

        /// <summary>
        /// Checks run in order. An earlier S4 version or no installed XG rules migration out. An
        /// installed XG with a null or unsuccessful migration status requires it. Example:
        /// shouldUpdate false, InstalledXg set, MigrationStatus InProgress gives true; the same
        /// with Successful gives false. Every path assigns logMessage, so the caller can log it
        /// unconditionally.
        /// </summary>
        private static bool MustMigrate(RetrieveServerPrerequisitesResponseData responseData, bool shouldUpdate, out string logMessage)
        {
            if (shouldUpdate is true)
            {
                logMessage = "Migration detection: There is a previous version of SIDEXIS 4 installed. No need for XG migration.";
                return false;
            }

            if (responseData.InstalledXg is null)
            {
                logMessage = "Migration detection: XG is not installed. No need for XG migration.";
                return false;
            }

            if (responseData.MigrationStatus == null)
            {
                logMessage = "Migration detection: XG is installed. Unable to determine the migration status. This is a first-time installation of SIDEXIS 4. XG migration is required.";
                return true;
            }

            if (responseData.MigrationStatus != MigrationStatus.Successful)
            {
                logMessage = "Migration detection: XG is installed. The migration status is not successfully done. XG migration is required.";
                return true;
            }

            logMessage = "Migration detection: XG is installed. The migration status is successfully done. No need for XG migration.";
            return false;
        }

        /// <summary>
        /// Checks whether previous version is supported.
        /// </summary>
        /// <param name="responseData">The response data.</param>
        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        public VersionDescriptor CheckWhetherPreviousVersionIsSupported(RetrieveServerPrerequisitesResponseData responseData, out string errorMessage, out string logMessage)
        {
            // Both out values start empty, so the caller can treat an empty errorMessage as
            // success. Only the unsupported-version path and the exception path fill it.
            errorMessage = string.Empty;
            logMessage = string.Empty;

            try
            {
                // No earlier S4 version is not an error. Null with an empty errorMessage leaves
                // the decision to the migration and record checks in UpdateFrom.
                if (responseData.PreviouslyInstalledS4 is null)
                {
                    logMessage = "Update detection: There is no previous version of SIDEXIS 4 installed. Update should not be required.";
                    return null;
                }

                // The previous version id must exactly match a VersionId in
                // SupportedVersionDescriptors. Otherwise the method returns null with an error,
                // which makes UpdateFrom fail the response.
                if (VersionInfo.SupportedVersionDescriptors.All(descriptor =>
                        descriptor.VersionId != responseData.PreviouslyInstalledS4))
                {
                    // ReSharper disable once UseStringInterpolation
                    errorMessage = $"Updating from previous version '{responseData.PreviouslyInstalledS4}' is not supported.";
                    return null;
                }

                // Find uses the same predicate the All check just proved matches, so it returns a
                // descriptor here. If several descriptors share the id, the first in list order
                // wins.
                VersionDescriptor versionDescriptor =VersionInfo.SupportedVersionDescriptors.Find(descriptor =>
                    descriptor.VersionId == responseData.PreviouslyInstalledS4);
                
                logMessage = $"Update detection: The previous SIDEXIS 4 version '{versionDescriptor.Version}' is installed. Update might be required.";
                return versionDescriptor;
            }
            catch (Exception ex)
            {
                // Any exception becomes an error message naming the previous version, and null is
                // returned instead of the exception propagating.
                errorMessage = ex.ToLogMessage("Error on checking whether previous version '{0}' is supported.", responseData.PreviouslyInstalledS4);
                return null;
            }
        }

        #region MasterData

        /// <summary>
        /// Normalises a host name for comparison with Environment.MachineName. Null or whitespace
        /// gives an empty string; LOCAL or LOCALHOST in any case gives the machine name; anything
        /// else is returned upper-cased. Example: "srv01" becomes "SRV01" and "localhost" becomes
        /// the current machine name. Other aliases such as "." or an IP address are returned
        /// upper-cased, not mapped.
        /// </summary>
        private string GetNetbiosServerName(string serverName)
        {
            if (string.IsNullOrWhiteSpace(serverName))
            {
                return string.Empty;
            }

            string upperServerName = serverName.ToUpperInvariant();
            if (!new[] { "LOCAL", "LOCALHOST" }.Contains(upperServerName))
            {
                return upperServerName;
            }

            return Environment.MachineName;
        }

        /// <summary>
        /// Gets the existing database server data.
        /// </summary>
        /// <param name="responseData">The prerequisite data.</param>
        private string GetSqlServerNameDef(RetrieveServerPrerequisitesResponseData responseData, Func<bool, bool> instanceDetectionStatusFunc, string defaultDbHostName)
        {
            // Prefers the environment's database descriptor over FallbackServerInstanceDescriptor.
            // The callback is invoked once with the outcome before either return, which is how
            // PrepareForFirstInstallation sets SqlServerInstanceDetectionSucceeded. Without a
            // descriptor the default host is returned. Otherwise only the host from
            // GetServerDetails is kept, normalised by GetNetbiosServerName, and the port is
            // discarded.
            string result = defaultDbHostName;
            var serverInstanceDescriptor = responseData.EnvironmentDescriptor?.DatabaseDescriptor ?? responseData.FallbackServerInstanceDescriptor;
            bool succeeded = serverInstanceDescriptor != null;
            instanceDetectionStatusFunc(succeeded);
            if (!succeeded)
            {
                return result;
            }

            (string serverHost, int? _) = serverInstanceDescriptor.GetServerDetails();
            result = GetNetbiosServerName(serverHost);
            return result;
        }

        #endregion

        #region InitWithDefaultValue

        /// <summary>
        /// Folder patterns used when the PublicShareFolderBlackList setting is absent. Entries may
        /// contain a wildcard, as in P_*. The resulting list also feeds
        /// MediaShareFolderValidationInfoFactory.
        /// </summary>
        private readonly string[] _defaultPublicShareFolderBlackList =
        {
            "Configuration",
            "EntitySynchronisation",
            "MediaDescriptors",
            "MediaSession",
            "Metadata",
            "Metadata.KeyValueStore",
            "NetworkDevices",
            "PackageDeployment",
            "RawDataEraser",
            "Viewsets",
            "P_*",
        };

        /// <summary>
        /// Fallback for SecureShareMoveFolderBlackList, which GetPopulateMediaShareRequest passes
        /// on. The entries equal the public blacklist, but this is a separate array, so editing one
        /// list leaves the other unchanged.
        /// </summary>
        private readonly string[] _defaultSecureShareMoveFolderBlackList =
        {
            "Configuration",
            "EntitySynchronisation",
            "MediaDescriptors",
            "MediaSession",
            "Metadata",
            "Metadata.KeyValueStore",
            "NetworkDevices",
            "PackageDeployment",
            "RawDataEraser",
            "Viewsets",
            "P_*"
        };

        /// <summary>
        /// Fallback for SecureShareMandatoryFolderList, which is used both by the validation
        /// factory and by GetMediaShareRequest.
        /// </summary>
        private readonly string[] _defaultSecureShareMandatoryFolderList =
        {
            "Configuration",
            "MediaDescriptors"
        };

        private void InitWithDefaultValues()
        {
            // Values come from the static PopulateMediaShareStepSection. Each value falls back
            // independently when the section settings, the list or its match patterns are null.
            // ToArray gives each property its own array, so the private default arrays are never
            // handed out.
            MediaShareRequiredFreeDiskSpace = VelnoLin.Business.Provisioning.Configuration.PopulateMediaShareStepSection.Settings?.MediaShareRequiredFreeDiskSpace ?? MediaShareRequiredFreeDiskSpaceFallback;
            SecureMediaShareRequiredFreeDiskSpace = VelnoLin.Business.Provisioning.Configuration.PopulateMediaShareStepSection.Settings?.MediaShareRequiredFreeDiskSpace ?? MediaShareRequiredFreeDiskSpaceFallback;
            PublicShareFolderBlackList = VelnoLin.Business.Provisioning.Configuration.PopulateMediaShareStepSection.Settings?.PublicShareFolderBlackList?.MatchPatterns?.ToArray() ?? _defaultPublicShareFolderBlackList.ToArray();
            SecureShareMoveFolderBlackList = VelnoLin.Business.Provisioning.Configuration.PopulateMediaShareStepSection.Settings?.SecureShareMoveFolderBlackList?.MatchPatterns?.ToArray() ?? _defaultSecureShareMoveFolderBlackList.ToArray();
            SecureShareMandatoryFolderList = VelnoLin.Business.Provisioning.Configuration.PopulateMediaShareStepSection.Settings?.SecureShareMandatoryFolderList?.MatchPatterns?.ToArray() ?? _defaultSecureShareMandatoryFolderList.ToArray();
            // Must follow the list assignments above, since the factory receives the arrays those
            // lines produced.
            MediaShareFolderValidationInfoFactory = new MediaShareFolderValidationInfoFactory(PublicShareFolderBlackList, SecureShareMandatoryFolderList);
            
            // Taken once per model in local time and passed into several requests, so they all
            // carry the same start stamp.
            WizardStartTimeStamp = DateTime.Now;

            ServerJobId = Guid.Empty;
            // The install location is two directory levels above the application base directory,
            // normalised. UpdateModel(SummaryStateData) can replace it later.
            InstallLocation = Path.GetFullPath($@"{AppDomain.CurrentDomain.BaseDirectory}\..\..").NormalizeFolderName();
            VersionInfo = new VersionInfo();
            // Both shares start as MediaShare.Empty rather than null and stay that way until a
            // Prepare method or UpdateModel replaces them.
            MediaShare = MediaShare.Empty;
            SecureMediaShare = MediaShare.Empty;
            
            // Default service host and ports. PrepareForFirstInstallation and
            // PrepareForXgMigration set the same ports again, while repair and update replace them
            // with stored values.
            ServiceUriHostName = DefaultServiceHostName;
            ServiceUriPort = 42927;
            ServiceUriSslPort = 42928;
            AppServiceUriSslPort = 42929;
            SecuredDataServicesPort = 42930;
            HighSecuredAppServicesPort = 42931;
            RabbitMqServicePort = 42932;
            RabbitMqServerName = DefaultRabbitMqServerHostName;
            RabbitMqServerServiceName = @"RabbitMq";
            // ServiceDiscoveryMulticastPort is set only here in this class. Every Prepare method
            // resets the registration port to the same value assigned below.
            ServiceDiscoveryMulticastPort = 9050;
            ServiceRegistrationMulticastPort = 2222;
            
            // Database defaults: local machine, default instance name and default port. Detection
            // success stays false until a Prepare method decides it.
            SqlServerInstanceDetectionSucceeded = false;
            SqlServer = DefaultDbHostName;
            SqlServerInstanceName = DEFAULT_SQLSERVER_INSTANCENAME;
            SqlServerInstancePort = DEFAULT_DB_PORT;
            RestartSqlServerInstanceTimeoutInSeconds = DefaultRestartSqlServerInstanceTimeoutInSeconds;
            DatabaseName = @"SIDEXIS";
            LegacyDatabaseName = @"PDATA_SQLEXPRESS";
            
            // The current identity supplies CurrentWindowsUser. If it cannot be read, the
            // constructor throws ProvisioningException, so no model exists without a user name.
            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
            if (windowsIdentity is null)
            {
                throw new ProvisioningException("Unable to determine current windows user.");
            }

            CurrentWindowsUser = windowsIdentity.Name;
            XgSqlServerInstanceAdminLogin = "SxAdmin";
            XgSqlServerInstanceAdminPassword = "<SQL_ADMIN_PASSWORD>";
            WindowsServiceName = @"SidexisRestService";
            WindowsServicePassword = "<SERVICE_ACCOUNT_PASSWORD>";
            WindowsServiceUserName = "sidexis4service";

            DatabaseServerUseIntegratedSecurity = true;
            DatabaseServerSeedUserName = "Sa";
            DatabaseServerSeedPassword = string.Empty;
            DefaultDrive = string.Empty;
            // Starts empty. The Database wizard step fills it through UpdateModel, and
            // GetSqlServerLoginAdjustmentRequest turns each entry into a Windows login when
            // integrated security is on.
            DatabaseServerAuthorizatedUsers = new List<string>();

            VirtualHost = @"sidexis";

            // Empty validation info, kept until a Prepare method replaces it with the factory's
            // version for the chosen mode.
            MediaShareFolderValidationInfo = new MediaShareFolderValidationInfo(Enumerable.Empty<string>().ToArray(), Enumerable.Empty<string>().ToArray());
        }

        #endregion

        #region Prepare for provisioning modes

        public void PrepareForFirstInstallation(IResponse<TransitionResponseData> response, RetrieveServerPrerequisitesResponseData responseData, out string errorMessage)
        {
            // Fixed defaults for a fresh server. ServerJobId reuses the id of an existing record
            // when there is one, otherwise it is a new Guid. The drive with the most free space
            // becomes DefaultDrive, and both default shares are created on it.
            ProvisioningMode = ProvisioningMode.FirstInstallation;

            ServerJobId = responseData.ServerProvisioningJobDescriptor?.Id ?? Guid.NewGuid();
            string freeDriveMax = DriveHandler.FindFixedDriveWithMaxAvailableFreeSpace(out errorMessage);
            if (!string.IsNullOrWhiteSpace(freeDriveMax))
            {
                DefaultDrive = freeDriveMax;
            }
            else
            {
                // Only a warning. With drive C: the default share paths are still built and the
                // response is not failed.
                response.AppendWarning($"Error finding default drive {errorMessage}. Drive C: will be set as default.");
                DefaultDrive = @"C:";
            }
            MediaShareFolderValidationInfo = MediaShareFolderValidationInfoFactory.CreateForFirstInstallation();
            MediaShare = MediaShareFactory.CreateDefaultLocalMediaShare(DefaultDrive);
            SecureMediaShare = MediaShareFactory.CreateDefaultLocalSecureMediaShare(DefaultDrive);
            // The secure share path reported here is the one CreateDefaultLocalSecureMediaShare
            // built on the chosen drive.
            response.AppendInfo($"Secure media share points now to already existing pdata '{SecureMediaShare.LocalPath.FolderFullPath}'.");

            // XgMasterDataPath is cleared in every mode except XG migration, where it holds the XG
            // master data path.
            XgMasterDataPath = string.Empty;

            ServerSetupSource = responseData.ServerSetupSource;
            InstalledS4 = responseData.InstalledS4;
            InstalledXg = responseData.InstalledXg;

            ServiceUriHostName = DefaultServiceHostName;
            ServiceUriPort = 42927;
            ServiceUriSslPort = 42928;
            AppServiceUriSslPort = 42929;
            SecuredDataServicesPort = 42930;
            HighSecuredAppServicesPort = 42931;
            RabbitMqServicePort = 42932;
            ServiceRegistrationMulticastPort = 2222;
            // The lambda sets SqlServerInstanceDetectionSucceeded as a side effect of the lookup.
            // When no descriptor exists, SqlServer becomes the default host, the local machine
            // name, and detection is false.
            SqlServer = GetSqlServerNameDef(responseData, (succeeded) => SqlServerInstanceDetectionSucceeded = succeeded, DefaultDbHostName);
            SqlServerInstancePort = DEFAULT_DB_PORT;
            SqlServerInstanceName = DEFAULT_SQLSERVER_INSTANCENAME;
            // Fixed logins for a new installation. Repair and update read these values from the
            // stored record instead.
            SqlServerInstanceAdminLogin = "SXAdmin";
            SqlServerInstanceAdminPassword = "<SQL_ADMIN_PASSWORD>";
            SqlServerInstanceStandardLogin = "SXUser";
            SqlServerInstanceStandardPassword = "<SQL_USER_PASSWORD>";

            // Backup defaults: interval 24 hours, start 22:00, retention 7 days.
            // GetCreateSqlServerBackupWindowsTaskRequest schedules the task daily at DbBackupTime.
            DbBackupIntervallHours = 24;
            DbBackupTime = new TimeSpan(22, 0, 0);
            DbBackupRetentionDays = 7;
        }

        public void PrepareForRepair(IResponse<TransitionResponseData> response, RetrieveServerPrerequisitesResponseData responseData)
        {
            ProvisioningMode = ProvisioningMode.Repair;
            // Rebuilds the model from the stored record. ServerProvisioningJobDescriptor must be
            // non-null; UpdateFrom checks this before calling, and a null record would throw into
            // UpdateFrom's catch.
            ServerJobId = responseData.ServerProvisioningJobDescriptor.Id;
            MediaShareFolderValidationInfo = MediaShareFolderValidationInfoFactory.CreateForRepair();
            // The public share is parsed from the stored PdataPath. A null result fails the
            // response and returns at once, leaving the mode at Repair, ServerJobId set and every
            // later property at its previous value.
            MediaShare publicMediaShare = MediaShareFactory.TryCreateMediaShare(responseData.ServerProvisioningJobDescriptor.PdataPath, "SIDEXIS Media Share", out string errorMessage);
            if (publicMediaShare is null)
            {
                response.Succeeded = false;
                response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                response.AppendError(errorMessage);
                return;
            }

            // Share choice has three cases. A stored secure path is used as it is. Without one, a
            // local public share gets a local secure share, either an existing valid one or one
            // derived from the public share. A remote public share is rebuilt from its host name,
            // together with a remote secure share on the same host.
            if (!string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.SecurePDataPath))
            {
                MediaShare = publicMediaShare;
                SecureMediaShare = MediaShareFactory.TryCreateMediaShare(responseData.ServerProvisioningJobDescriptor.SecurePDataPath, "SIDEXIS Secure Media Share", out errorMessage);
                if (SecureMediaShare is null)
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                    response.AppendError(errorMessage);
                    return;
                }
            }
            else if (publicMediaShare.UncPath.IsOnLocalHost)
            {
                // For a record without a secure path, validation switches to the rules for an
                // unprovisioned secure share, replacing the repair rules set above.
                MediaShareFolderValidationInfo = MediaShareFolderValidationInfoFactory.CreateForUnProvisionedSecureMediaShare();
                var securePublicMediaShare = MediaShareFactory.CreateLocalSecureMediaShare();

                if (securePublicMediaShare.IsValid)
                {
                    MediaShare = publicMediaShare;
                    SecureMediaShare = securePublicMediaShare;
                }
                else
                {
                    MediaShare = publicMediaShare;
                    // No valid local secure share exists, so one is derived from the public share.
                    // The info message reports the path it will get.
                    SecureMediaShare = MediaShareFactory.CreateLocalSecureMediaShareFromPublicMediaShare(publicMediaShare);
                    response.AppendInfo($"Secure media share was not found and will be created '{SecureMediaShare.LocalPath.FolderFullPath}'.");
                }
            }
            else
            {
                // For a remote public share only the host name is kept. Both share paths are
                // rebuilt by the factory rather than taken from the stored PdataPath.
                string hostName = publicMediaShare.UncPath.HostName;
                MediaShare = MediaShareFactory.CreateRemoteMediaShare(hostName);
                SecureMediaShare = MediaShareFactory.CreateRemoteSecureMediaShare(hostName);
            }

            XgMasterDataPath = string.Empty;

            ServerSetupSource = responseData.ServerSetupSource;
            InstalledS4 = responseData.InstalledS4;
            InstalledXg = responseData.InstalledXg;

            // Stored values fall back to the defaults: nullable ports when null, the other ports
            // when 0. Example: a record with SecuredDataServicesPort 0 and ServiceUriPort null
            // yields 42930 and 42927. RabbitMqServerName falls back when empty or whitespace;
            // ServiceUriHostName falls back only when null.
            ServiceUriHostName = responseData.ServerProvisioningJobDescriptor.ServiceUriHostName ?? DefaultServiceHostName;
            ServiceUriPort = responseData.ServerProvisioningJobDescriptor.ServiceUriPort ?? 42927;
            ServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort ?? 42928;
            AppServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort ?? 42929;
            SecuredDataServicesPort = responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort;
            HighSecuredAppServicesPort = responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort;
            RabbitMqServicePort = responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort == 0 ? 42932 : responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort;
            RabbitMqServerName = string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.RabbitMqServerName) ? DefaultRabbitMqServerHostName : responseData.ServerProvisioningJobDescriptor.RabbitMqServerName;
            // The registration multicast port is not read from the record; it is reset to the
            // default.
            ServiceRegistrationMulticastPort = 2222;
            
            // Detection counts as successful because the server comes from the record. DbServer is
            // normalised, so a stored "localhost" becomes the machine name and SqlServerIsRemote
            // reads false.
            SqlServerInstanceDetectionSucceeded = true;
            SqlServer = GetNetbiosServerName(responseData.ServerProvisioningJobDescriptor.DbServer);
            SqlServerInstanceName = responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance;
            // A null stored port falls back to DEFAULT_DB_PORT. The instance name is taken as
            // stored.
            SqlServerInstancePort = responseData.ServerProvisioningJobDescriptor.DbPort ?? DEFAULT_DB_PORT;

            // Credentials and backup settings are copied from the record unchanged, nulls
            // included. GetPersistJobDataRequest writes the same fields, so the two must stay in
            // step when a field is added.
            DatabaseServerUseIntegratedSecurity = responseData.ServerProvisioningJobDescriptor.DbSqlServerIsIntegratedSecurityAvailable;
            DatabaseServerSeedUserName = responseData.ServerProvisioningJobDescriptor.DbSqlServerSeedUser;
            DatabaseServerSeedPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerSeedPassword;
            SqlServerInstanceAdminLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminUser;
            SqlServerInstanceAdminPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminPassword;
            SqlServerInstanceStandardLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword;

            DbBackupTime = responseData.ServerProvisioningJobDescriptor.DbBackupTime;
            DbBackupIntervallHours = responseData.ServerProvisioningJobDescriptor.DbBackupIntervallHours;
            DbBackupRetentionDays = responseData.ServerProvisioningJobDescriptor.DbBackupRetentionDays;
        }

        public void PrepareForUpdate(IResponse<TransitionResponseData> response, RetrieveServerPrerequisitesResponseData responseData)
        {
            ProvisioningMode = ProvisioningMode.Update;

            // Reads the record exactly as PrepareForRepair does, differing only in mode and
            // validation rules. ServerProvisioningJobDescriptor must be non-null here as well.
            ServerJobId = responseData.ServerProvisioningJobDescriptor.Id;
            MediaShareFolderValidationInfo = MediaShareFolderValidationInfoFactory.CreateForUpdate();
            // A stored public path that cannot be parsed fails the response and returns, as in
            // repair.
            MediaShare publicMediaShare = MediaShareFactory.TryCreateMediaShare(responseData.ServerProvisioningJobDescriptor.PdataPath, "SIDEXIS Media Share", out string errorMessage);
            if (publicMediaShare == null)
            {
                response.Succeeded = false;
                response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                response.AppendError(errorMessage);
                return;
            }

            // Same three-way share choice as in PrepareForRepair: stored secure path, local public
            // share, or remote host.
            if (!string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.SecurePDataPath))
            {
                MediaShare = publicMediaShare;
                SecureMediaShare = MediaShareFactory.TryCreateMediaShare(responseData.ServerProvisioningJobDescriptor.SecurePDataPath, "SIDEXIS Secure Media Share", out errorMessage);
                if (SecureMediaShare is null)
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                    response.AppendError(errorMessage);
                    return;
                }
            }
            else if (publicMediaShare.UncPath.IsOnLocalHost)
            {
                // When the record has no secure path, the update validation rules are replaced by
                // the rules for an unprovisioned secure share.
                MediaShareFolderValidationInfo = MediaShareFolderValidationInfoFactory.CreateForUnProvisionedSecureMediaShare();
                var securePublicMediaShare = MediaShareFactory.CreateLocalSecureMediaShare();

                if (securePublicMediaShare.IsValid)
                {
                    MediaShare = publicMediaShare;
                    SecureMediaShare = securePublicMediaShare;
                }
                else
                {
                    MediaShare = publicMediaShare;
                    SecureMediaShare = MediaShareFactory.CreateLocalSecureMediaShareFromPublicMediaShare(publicMediaShare);
                    response.AppendInfo($@"Secure media share was not found and will be created '{SecureMediaShare.LocalPath.FolderFullPath}'.");
                }
            }
            else
            {
                // Remote public share: both shares are rebuilt from the host name alone.
                var hostName = publicMediaShare.UncPath.HostName;
                MediaShare = MediaShareFactory.CreateRemoteMediaShare(hostName);
                SecureMediaShare = MediaShareFactory.CreateRemoteSecureMediaShare(hostName);
            }

            XgMasterDataPath = string.Empty;

            ServerSetupSource = responseData.ServerSetupSource;
            InstalledS4 = responseData.InstalledS4;
            InstalledXg = responseData.InstalledXg;

            // Same fallbacks as repair: null or 0 ports become the defaults, and an empty
            // RabbitMqServerName becomes the local machine name.
            ServiceUriHostName = responseData.ServerProvisioningJobDescriptor.ServiceUriHostName ?? DefaultServiceHostName;
            ServiceUriPort = responseData.ServerProvisioningJobDescriptor.ServiceUriPort ?? 42927;
            ServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort ?? 42928;
            AppServiceUriSslPort = responseData.ServerProvisioningJobDescriptor.AppServiceUriSslPort ?? 42929;
            SecuredDataServicesPort = responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : responseData.ServerProvisioningJobDescriptor.SecuredDataServicesPort;
            HighSecuredAppServicesPort = responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : responseData.ServerProvisioningJobDescriptor.HighSecuredAppServicesPort;
            RabbitMqServicePort = responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort == 0 ? 42932 : responseData.ServerProvisioningJobDescriptor.RabbitMqServicePort;
            RabbitMqServerName = string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.RabbitMqServerName) ? DefaultRabbitMqServerHostName : responseData.ServerProvisioningJobDescriptor.RabbitMqServerName;
            ServiceRegistrationMulticastPort = 2222;
            
            // Server name normalised by GetNetbiosServerName; instance, port, credentials and
            // backup settings come from the record.
            SqlServerInstanceDetectionSucceeded = true;
            SqlServer = GetNetbiosServerName(responseData.ServerProvisioningJobDescriptor.DbServer);
            SqlServerInstanceName = responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance;
            SqlServerInstancePort = responseData.ServerProvisioningJobDescriptor.DbPort ?? DEFAULT_DB_PORT;

            DatabaseServerUseIntegratedSecurity = responseData.ServerProvisioningJobDescriptor.DbSqlServerIsIntegratedSecurityAvailable;
            DatabaseServerSeedUserName = responseData.ServerProvisioningJobDescriptor.DbSqlServerSeedUser;
            DatabaseServerSeedPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerSeedPassword;
            SqlServerInstanceAdminLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminUser;
            SqlServerInstanceAdminPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminPassword;
            SqlServerInstanceStandardLogin = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser;
            SqlServerInstanceStandardPassword = responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword;

            DbBackupTime = responseData.ServerProvisioningJobDescriptor.DbBackupTime;
            DbBackupIntervallHours = responseData.ServerProvisioningJobDescriptor.DbBackupIntervallHours;
            DbBackupRetentionDays = responseData.ServerProvisioningJobDescriptor.DbBackupRetentionDays;
        }

        public void PrepareForXgMigration(IResponse<TransitionResponseData> response, RetrieveServerPrerequisitesResponseData responseData)
        {
            ProvisioningMode = ProvisioningMode.XgMigration;

            // ServerJobId reuses an existing record id when there is one. Validation uses the
            // repair rules. Share data comes from the XG master data path, and the SQL server
            // comes from the XG ODBC descriptor further down.
            ServerJobId = responseData.ServerProvisioningJobDescriptor?.Id ?? Guid.NewGuid();
            MediaShareFolderValidationInfo = MediaShareFolderValidationInfoFactory.CreateForRepair();

            // An empty or whitespace master data path fails the response. The mode is already
            // XgMigration at that point.
            if (string.IsNullOrWhiteSpace(responseData.MasterDataPathXg))
            {
                response.Succeeded = false;
                response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                response.AppendError("The master data path retrieved from XG database is empty.");
                return;
            }

            // The master data path must parse into a valid share; otherwise the share's own error
            // message is reported.
            var xgMasterDataMediaShare = MediaShare.FromUncPath(responseData.MasterDataPathXg);
            if (!xgMasterDataMediaShare.IsValid)
            {
                response.Succeeded = false;
                response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                response.AppendError($"Media share is invalid. {xgMasterDataMediaShare.ErrorMessage}");
                return;
            }

            // Local master data: if the local path differs from the folder the share itself points
            // to, a new local share is created on that folder and replaces the parsed one. That
            // folder is the one the message calls a subfolder of the share.
            if (xgMasterDataMediaShare.UncPath.IsOnLocalHost)
            {
                if (!xgMasterDataMediaShare.LocalPath.Equals(ShareHandler.GetLocalSharePath(xgMasterDataMediaShare.UncPath.HostName, xgMasterDataMediaShare.UncPath.ShareName)))
                {
                    var mediaShare = MediaShareFactory.CreateLocalMediaShare(xgMasterDataMediaShare.LocalPath.ToString());
                    response.AppendInfo($@"XG master data path '{xgMasterDataMediaShare.LocalPath.FolderFullPath}' points to a subfolder of the local share '{xgMasterDataMediaShare.UncPath.ShareName}'. Therefore the secure media share '{mediaShare.UncPath.ShareName}' with path '{mediaShare.LocalPath.FolderFullPath}' is used instead.");
                    xgMasterDataMediaShare = mediaShare;
                }

                // The XG data becomes SecureMediaShare, and MediaShare becomes a new default share
                // on the same drive.
                SecureMediaShare = xgMasterDataMediaShare;
                var mediaShareSid = MediaShareFactory.CreateDefaultLocalSecureMediaShare(xgMasterDataMediaShare.LocalPath.Drive);

                response.AppendInfo($@"The media share '{SecureMediaShare.LocalPath.FolderFullPath}' with path '{SecureMediaShare.UncPath.ShareName}' is used.");

                MediaShare = mediaShareSid;
            }
            else
            {
                // A remote path with folders after the share name cannot be used. The response
                // fails and asks for a share that points directly at that folder. A path that ends
                // at the share name passes and becomes the public share.
                if (xgMasterDataMediaShare.UncPath.Folders.Any())
                {
                    response.Succeeded = false;
                    response.ErrorDescriptor = new ErrorDescriptor(ErrorCategory.Unknown, (int)ExceptionId.Unknown);
                    response.AppendError($"XG master data path '{xgMasterDataMediaShare.UncPath.FolderFullPath}' points to a subfolder of the remote share '{xgMasterDataMediaShare.UncPath.ShareName}'. Please create a PData share on the host machine '{xgMasterDataMediaShare.UncPath.HostName}' which points directly to the subfolder '{xgMasterDataMediaShare.UncPath.FolderFullPath}'.");
                    return;
                }

                MediaShare = xgMasterDataMediaShare;
                // Remote case: the XG share stays the public share, and a secure share is created
                // on the same host.
                SecureMediaShare = MediaShareFactory.CreateRemoteSecureMediaShare(xgMasterDataMediaShare.UncPath.HostName);
            }

            XgMasterDataPath = responseData.MasterDataPathXg;

            ServerSetupSource = responseData.ServerSetupSource;
            InstalledXg = responseData.InstalledXg;
            InstalledS4 = responseData.InstalledS4;

            ServiceUriHostName = DefaultServiceHostName;
            ServiceUriPort = 42927;
            ServiceUriSslPort = 42928;
            AppServiceUriSslPort = 42929;
            SecuredDataServicesPort = 42930;
            HighSecuredAppServicesPort = 42931;
            RabbitMqServicePort = 42932;
            ServiceRegistrationMulticastPort = 2222;
            
            // Detection success here depends only on FallbackServerInstanceDescriptor, not on the
            // environment descriptor that first installation consults.
            SqlServerInstanceDetectionSucceeded = responseData.FallbackServerInstanceDescriptor != null;

            // The migration needs the XG ODBC descriptor to find the SQL server; without it the
            // response fails.
            if (responseData.XgOdbcDescriptor is null)
            {
                response.Succeeded = false;
                response.AppendError("Invalid XgOdbcDescriptor.");
                return;
            }

            (string serverSource, string _) = SqlServerDataSourceParser.Parse(responseData.XgOdbcDescriptor.ServerUri);

            // Only the server part of the parsed ServerUri is kept, normalised; the second part is
            // discarded. An empty result fails the response. The default instance name and port
            // are set below.
            SqlServer = GetNetbiosServerName(serverSource);
            if (string.IsNullOrWhiteSpace(SqlServer))
            {
                response.Succeeded = false;
                response.AppendError($"Invalid XG SQL Server Uri '{responseData.XgOdbcDescriptor.ServerUri}'");
                return;
            }

            // Same fixed port, instance, logins and backup defaults as a first installation.
            SqlServerInstancePort = DEFAULT_DB_PORT;
            SqlServerInstanceName = DEFAULT_SQLSERVER_INSTANCENAME;
            SqlServerInstanceAdminLogin = "SXAdmin";
            SqlServerInstanceAdminPassword = "<SQL_ADMIN_PASSWORD>";
            SqlServerInstanceStandardLogin = "SXUser";
            SqlServerInstanceStandardPassword = "<SQL_USER_PASSWORD>";

            DbBackupIntervallHours = 24;
            DbBackupTime = new TimeSpan(22, 0, 0);
            DbBackupRetentionDays = 7;
        }

        #endregion

        public LegacyServerProvisioningModel()
        {
            // The constructor reads static settings and the current Windows identity, so
            // construction can throw ProvisioningException.
            InitWithDefaultValues();
        }

        public int AppServiceUriSslPort { get; protected set; }

        public bool CerecFolderFound { get; set; }

        public string CurrentWindowsUser { get; protected set; }

        public string DatabaseName { get; private set; }

        /// <summary>
        /// Owned by the model. UpdateModel(DatabaseStateData) refills this same list, and
        /// GetDatabaseServerStateData hands out a copy.
        /// </summary>
        public List<string> DatabaseServerAuthorizatedUsers { get; private set; }

        public string DatabaseServerSeedPassword { get; private set; }

        public string DatabaseServerSeedUserName { get; private set; }

        public bool DatabaseServerUseIntegratedSecurity { get; private set; }

        /// <summary>
        /// Backup settings are nullable because repair and update copy them from the stored record.
        /// GetCreateSqlServerBackupWindowsTaskRequest treats a null time as midnight.
        /// </summary>
        public int? DbBackupIntervallHours { get; private set; }

        public int? DbBackupRetentionDays { get; private set; }

        public string DbBackupShare { get; private set; }

        public TimeSpan? DbBackupTime { get; private set; }

        public string DefaultDrive { get; private set; }

        public int HighSecuredAppServicesPort { get; protected set; }

        public bool ImportDemoData { get; private set; }

        public MsiProduct InstalledS4 { get; protected set; }

        /// <summary>
        /// Null when XG is not installed. GetComUnregistrationRequest,
        /// GetXgServerConfigurationMigrationRequest and GetXgVirtualizationRequest dereference it,
        /// so they need an installed XG.
        /// </summary>
        public MsiProduct InstalledXg { get; private set; }

        public string InstallLocation { get; set; }

        public string LegacyDatabaseName { get; private set; }

        /// <summary>
        /// The public setters let callers replace either share directly, as
        /// UpdateModel(MediaShareStateData) does.
        /// </summary>
        public MediaShare MediaShare { get; set; }

        public MediaShare SecureMediaShare { get; set; }

        public MediaShareFolderValidationInfo MediaShareFolderValidationInfo { get; private set; }

        /// <summary>
        /// Set by UpdateFrom from the supported-version check; null when no supported earlier
        /// version was found.
        /// </summary>
        public VersionDescriptor PreviouslyInstalledS4 { get; private set; }

        public ProvisioningMode ProvisioningMode { get; protected set; }

        public string RabbitMqServerName { get; protected set; }

        public string RabbitMqServerServiceName { get; protected set; }

        public int RabbitMqServicePort { get; protected set; }

        public double MediaShareRequiredFreeDiskSpace { get; private set; }

        public double SecureMediaShareRequiredFreeDiskSpace { get; private set; }

        public string[] PublicShareFolderBlackList { get; private set; }

        public string[] SecureShareMoveFolderBlackList { get; private set; }

        public string[] SecureShareMandatoryFolderList { get; private set; }

        public int SecuredDataServicesPort { get; protected set; }

        public Guid ServerJobId { get; protected set; }

        public string ServerSetupSource { get; private set; }

        public int ServiceDiscoveryMulticastPort { get; protected set; }

        public int ServiceRegistrationMulticastPort { get; protected set; }

        public string ServiceUriHostName { get; protected set; }

        public int ServiceUriPort { get; protected set; }

        public int ServiceUriSslPort { get; protected set; }

        public string SqlServer { get; protected set; }

        public string SqlServerInstanceAdminLogin { get; protected set; }

        public string SqlServerInstanceAdminPassword { get; protected set; }

        public bool SqlServerInstanceDetectionSucceeded { get; protected set; }

        public string SqlServerInstanceName { get; protected set; }

        public int SqlServerInstancePort { get; protected set; }

        public int RestartSqlServerInstanceTimeoutInSeconds { get; protected set; }

        public string SqlServerInstanceStandardLogin { get; protected set; }

        public string SqlServerInstanceStandardPassword { get; protected set; }

        /// <summary>
        /// Case-insensitive comparison with the machine name, with no normalisation here. Values
        /// set by the Prepare methods are already normalised by GetNetbiosServerName, while
        /// UpdateModel(DatabaseStateData) stores the wizard's value as given.
        /// </summary>
        public bool SqlServerIsRemote => !string.Equals(Environment.MachineName, this.SqlServer, StringComparison.InvariantCultureIgnoreCase);

        public VersionInfo VersionInfo { get; private set; }

        /// <summary>
        /// Parsed on each access from the target descriptor's version string; a malformed string
        /// makes the Version constructor throw.
        /// </summary>
        public Version TargetS4Version => new Version(VersionInfo.TargetVersionDescriptor.Version);

        /// <summary>
        /// Falls back to 4.0.0, so comparisons against the 4.3.2 and 4.4.1 thresholds treat a
        /// missing previous version as older than both.
        /// </summary>
        public Version PreviouslyInstalledS4VersionOrDefault => PreviouslyInstalledS4 is null
            ? _sidexis4V400
            : new Version(PreviouslyInstalledS4.Version);

        public string VirtualHost { get; private set; }

        public string WindowsServiceName { get; private set; }

        public string WindowsServicePassword { get; private set; }

        public string WindowsServiceUserName { get; private set; }

        public DateTime WizardStartTimeStamp { get; private set; }

        public string XgMasterDataPath { get; private set; }

        public string XgSqlServerInstanceAdminLogin { get; private set; }

        public string XgSqlServerInstanceAdminPassword { get; private set; }

        protected string MediaShareValidationInfo { get; set; }

        /// <summary>
        /// Built from LegacyUserConnectionstring on each access, so it reflects the current server,
        /// instance, port and standard login.
        /// </summary>
        protected DatabaseDescriptor LegacyDatabaseDescriptor => new SqlServerDatabaseDescriptorBuilder().PopulateByConnectionString(this.LegacyUserConnectionstring).Build();

        /// <summary>
        /// Uses integrated security and omits the port, whatever the seed credential settings are.
        /// It is used only for the prerequisites request.
        /// </summary>
        protected DatabaseDescriptor PrerequisitesDatabaseDescriptor => new SqlServerDatabaseDescriptorBuilder()
            .WithServerHostName(this.SqlServer)
            .WithServerInstanceName(this.SqlServerInstanceName)
            .WithDatabaseName(this.DatabaseName)
            .WithUseIntegratedSecurity(true)
            .Build();

        /// <summary>
        /// Descriptor for database creation. It connects with integrated security or the seed user,
        /// as chosen in the Database wizard step.
        /// </summary>
        private DatabaseDescriptor CreateDatabaseMasterDatabaseDescriptor => this.GenerateMasterDatabaseDescriptor(this.SqlServer, this.SqlServerInstanceName, this.SqlServerInstancePort, this.DatabaseServerUseIntegratedSecurity, this.DatabaseServerSeedUserName, this.DatabaseServerSeedPassword);

        /// <summary>
        /// string.Format receives an already interpolated string, and the host and SSL port are
        /// read at each access.
        /// </summary>
        private string DataServicesRootUrl => string.Format(CultureInfo.InvariantCulture, $@"https://{ServiceUriHostName}:{ServiceUriSslPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5");

        /// <summary>
        /// SQL authentication against the legacy database with the standard login; the Data Source
        /// is SqlServerInstanceFullName.
        /// </summary>
        private string LegacyUserConnectionstring => string.Format(CultureInfo.InvariantCulture, "Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", this.SqlServerInstanceFullName, this.LegacyDatabaseName, this.SqlServerInstanceStandardLogin, this.SqlServerInstanceStandardPassword);

        /// <summary>
        /// Database population connects with the admin login and SQL authentication, so that login
        /// must already exist on the server. GetSqlServerLoginAdjustmentRequest is where this class
        /// requests it.
        /// </summary>
        private DatabaseDescriptor PopulateDatabaseMasterDatabaseDescriptor => this.GenerateMasterDatabaseDescriptor(this.SqlServer, this.SqlServerInstanceName, this.SqlServerInstancePort, false, this.SqlServerInstanceAdminLogin, this.SqlServerInstanceAdminPassword);

        /// <summary>
        /// Gives Server\Instance, plus ",port" when the port is positive. Example: SqlServer "PC1",
        /// instance "INST", port 42916 gives PC1\INST,42916; port 0 gives PC1\INST.
        /// </summary>
        private string SqlServerInstanceFullName => this.SqlServerInstancePort <= 0 ? string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", this.SqlServer, this.SqlServerInstanceName) : string.Format(CultureInfo.InvariantCulture, "{0}\\{1},{2}", this.SqlServer, this.SqlServerInstanceName, this.SqlServerInstancePort);

        /// <summary>
        /// Admin login against the target database; TargetDatabaseDescriptor parses this string
        /// back into a descriptor.
        /// </summary>
        private string TargetAdminConnectionstring => string.Format(CultureInfo.InvariantCulture, "Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", this.SqlServerInstanceFullName, this.DatabaseName, this.SqlServerInstanceAdminLogin, this.SqlServerInstanceAdminPassword);

        private DatabaseDescriptor TargetDatabaseDescriptor => new SqlServerDatabaseDescriptorBuilder().PopulateByConnectionString(this.TargetAdminConnectionstring).Build();

        private DatabaseDescriptor TargetLegacyDatabaseDescriptor => new SqlServerDatabaseDescriptorBuilder().PopulateByConnectionString(this.LegacyUserConnectionstring).Build();


        public void Configure(ServerProvisioningModelSettings settings)
        {
            // Only VersionInfo is configured, and settings must be non-null.
            // ConfigureServerProvisioningModel does the same and returns this for chaining.
            Assertion.NotNull(settings, () => settings);
            VersionInfo.Configure(settings.VersionInfoSettings);
        }

        public LegacyServerProvisioningModel ConfigureServerProvisioningModel(ServerProvisioningModelSettings settings)
        {
            Assertion.NotNull(settings, () => settings);

            VersionInfo.Configure(settings.VersionInfoSettings);
            return this;
        }

        public void Assert()
        {
            // Validates VersionInfo only; no other property is checked.
            Assertion.NotNull(VersionInfo, () => VersionInfo);
            VersionInfo.Assert();
        }

        public UrlReservationRequest GetServicesUrlReservationRequest()
        {
            // Materialises the five reservations that GetUrlReservationInfos yields.
            return new UrlReservationRequest(GetUrlReservationInfos().ToArray());
        }

        public ComUnregistrationRequest GetComUnregistrationRequest()
        {
            // The batch file and working folder paths are built from InstallLocation; InstalledXg
            // must be non-null.
            return new ComUnregistrationRequest(Path.Combine(InstallLocation, "XG", "unregisterXG.bat"), Path.Combine(InstallLocation, "XG"), InstalledXg.InstallLocation);
        }

        public ModifyXmlConfigurationFilesRequest GetConfigurationFileRequest()
        {
            // Each pair maps an XPath-like location in a configuration file to a value. These base
            // URLs use the same paths and ports as the reservations in GetUrlReservationInfos, so
            // a change to one needs the matching change in the other.
            var dataServicesPair = new KeyValuePair<string, string>("serviceConfiguration/serviceGroups/add[@name='DataServices']/@baseUrl", $@"https://{ServiceUriHostName}:{ServiceUriSslPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5");
            var securedDataServicesPair = new KeyValuePair<string, string>("serviceConfiguration/serviceGroups/add[@name='SecuredDataServices']/@baseUrl", $@"https://{ServiceUriHostName}:{SecuredDataServicesPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5");
            var appServicesPair = new KeyValuePair<string, string>("serviceConfiguration/serviceGroups/add[@name='AppServices']/@baseUrl", $@"{Uri.UriSchemeHttp}://{ServiceUriHostName}:{ServiceUriPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5");
            var securedAppServicesPair = new KeyValuePair<string, string>("serviceConfiguration/serviceGroups/add[@name='SecuredAppServices']/@baseUrl", $@"{Uri.UriSchemeHttps}://{ServiceUriHostName}:{AppServiceUriSslPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5");
            var highSecuredAppServicesPair = new KeyValuePair<string, string>("serviceConfiguration/serviceGroups/add[@name='HighSecuredAppServices']/@baseUrl", $@"{Uri.UriSchemeHttps}://{ServiceUriHostName}:{HighSecuredAppServicesPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5");

            // The consumer pairs carry the host, the five service ports as invariant-culture
            // strings and a fixed Client role. The same seven pairs go into the three
            // ServiceConsumer.config files below.
            var serviceConsumerOwsServerPair = new KeyValuePair<string, string>("serviceConsumer/@OwsServer", $"{ServiceUriHostName}");
            var serviceConsumerDataServicesPortPair = new KeyValuePair<string, string>("serviceConsumer/@DataServicesPort", $"{ServiceUriSslPort.ToString(CultureInfo.InvariantCulture)}");
            var serviceConsumerSecuredDataServicesPortPair = new KeyValuePair<string, string>("serviceConsumer/@SecuredDataServicesPort", $"{SecuredDataServicesPort.ToString(CultureInfo.InvariantCulture)}");
            var serviceConsumerAppServicesPortPair = new KeyValuePair<string, string>("serviceConsumer/@AppServicesPort", $"{ServiceUriPort.ToString(CultureInfo.InvariantCulture)}");
            var serviceConsumerSecuredAppServicesPortPair = new KeyValuePair<string, string>("serviceConsumer/@SecuredAppServicesPort", $"{AppServiceUriSslPort.ToString(CultureInfo.InvariantCulture)}");
            var serviceConsumerHighSecuredAppServicesPortPair = new KeyValuePair<string, string>("serviceConsumer/@HighSecuredAppServicesPort", $"{HighSecuredAppServicesPort.ToString(CultureInfo.InvariantCulture)}");
            var serviceConsumerOwsRestRolePair = new KeyValuePair<string, string>("serviceConsumer/@OwsRestRole", "Client");

            var configurationFileDescriptors = new List<ConfigurationFileDescriptor>();
            // MediaShare.config gets both share UNC paths. Every target file here lies under
            // InstallLocation, so changing InstallLocation moves every target.
            configurationFileDescriptors.Add(new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "MediaShare.config"), new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("RepositoryRoot/@uncPath", $"{MediaShare.UncPath}"), new KeyValuePair<string, string>("RepositoryRoot/@secUncPath", $"{SecureMediaShare.UncPath}") }));
            configurationFileDescriptors.Add(new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "ServiceConfiguration.config"), new List<KeyValuePair<string, string>> { dataServicesPair, securedDataServicesPair, appServicesPair, securedAppServicesPair, highSecuredAppServicesPair }));
            configurationFileDescriptors.Add(new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "ServiceConsumer.config"), new List<KeyValuePair<string, string>> { serviceConsumerOwsServerPair, serviceConsumerDataServicesPortPair, serviceConsumerSecuredDataServicesPortPair, serviceConsumerAppServicesPortPair, serviceConsumerSecuredAppServicesPortPair, serviceConsumerHighSecuredAppServicesPortPair, serviceConsumerOwsRestRolePair }));
            configurationFileDescriptors.Add(new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "Installation", "Migration", "S4Migration", "ServiceConsumer.config"), new List<KeyValuePair<string, string>> { serviceConsumerOwsServerPair, serviceConsumerDataServicesPortPair, serviceConsumerSecuredDataServicesPortPair, serviceConsumerAppServicesPortPair, serviceConsumerSecuredAppServicesPortPair, serviceConsumerHighSecuredAppServicesPortPair, serviceConsumerOwsRestRolePair }));
            configurationFileDescriptors.Add(new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "DatabaseAdministration", "ServiceConsumer.config"), new List<KeyValuePair<string, string>> { serviceConsumerOwsServerPair, serviceConsumerDataServicesPortPair, serviceConsumerSecuredDataServicesPortPair, serviceConsumerAppServicesPortPair, serviceConsumerSecuredAppServicesPortPair, serviceConsumerHighSecuredAppServicesPortPair, serviceConsumerOwsRestRolePair }));

            // The notification configuration takes the local machine name as server, not
            // RabbitMqServerName, together with RabbitMqServicePort.
            configurationFileDescriptors.Add(new ConfigurationFileDescriptor(Path.Combine(InstallLocation, "RabbitMQSidexis3GRestHost.config"), new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("notificationConfiguration/ClientId/@value", "Srv"),
                new KeyValuePair<string, string>("notificationConfiguration/VirtualHost/@value", "sidexis"),
                new KeyValuePair<string, string>("notificationConfiguration/ServerName/@value", Environment.MachineName),
                new KeyValuePair<string, string>("notificationConfiguration/Port/@value", RabbitMqServicePort.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("notificationConfiguration/DeleteExchangesOnDispose/@value", "true"),

            }));
            

            return new ModifyXmlConfigurationFilesRequest(configurationFileDescriptors);
        }

        public AdjustServerConfigurationFilesRequest GetAdjustServerConfigurationFilesRequest()
        {
            // Passes the current values, including TargetS4Version and the wizard start stamp, in
            // the order the request constructor expects.
            return new AdjustServerConfigurationFilesRequest(this.InstallLocation, this.MediaShare, this.TargetS4Version, this.WizardStartTimeStamp, this.SqlServerInstancePort, this.ServiceUriSslPort, this.AppServiceUriSslPort, this.ServiceUriPort, this.SecuredDataServicesPort, this.RabbitMqServerName, this.RabbitMqServicePort, this.HighSecuredAppServicesPort, this.SecureMediaShare);
        }

        public RabbitMqServerConfigurationRequest GetRabbitMqServerConfigurationRequest()
        {
            // advanced.config is placed under the current user's roaming application data folder.
            // The PEM certificate and key files are expected under
            // InstallLocation\Installation\Provisioning\Resources.
            var advancedConfigFileFullName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RabbitMQ", "advanced.config");
            var pemCertificatesFolderFullName = Path.Combine(this.InstallLocation, "Installation", "Provisioning", "Resources");
            var rootCaCertificateFileFullName = Path.Combine(pemCertificatesFolderFullName, "Sidexis[RabbitMQRoot].pem");
            var serverCertificateFileFullName = Path.Combine(pemCertificatesFolderFullName, "Sidexis[RabbitMQServer].pem");
            var serverKeyFileFullName = Path.Combine(pemCertificatesFolderFullName, "Sidexis[RabbitMQServer]-key.pem");

            // The broker user and password are the Windows service account's. The host is the
            // local machine, and the virtual host is VirtualHost.
            var request = new RabbitMqServerConfigurationRequest 
            {
                ErlangHomeDirectory = @"C:\Program Files\erl10.5",
                AdvancedConfigFileFullName = advancedConfigFileFullName,
                ServerHostName = Environment.MachineName,
                ServicePort = RabbitMqServicePort,
                CaCertificateFileFullName = rootCaCertificateFileFullName,                
                ServerCertificateFileFullName = serverCertificateFileFullName,
                ServerKeyFileFullName = serverKeyFileFullName,
                VirtualHost = this.VirtualHost,
                User = this.WindowsServiceUserName,
                Password = this.WindowsServicePassword
            };

            return request;
        }

        public SetupDatabaseRequest GetCreateDatabaseRequest()
        {
            // Creation connects with the seed or integrated credentials, and the standard login is
            // passed as the database user. The legacy request differs only in the database name
            // and the final flag.
            return new SetupDatabaseRequest(this.CreateDatabaseMasterDatabaseDescriptor, this.DatabaseName, this.SqlServerInstanceStandardLogin, true);
        }

        public SetupDatabaseRequest GetCreateLegacyDatabaseRequest()
        {
            return new SetupDatabaseRequest(this.CreateDatabaseMasterDatabaseDescriptor, this.LegacyDatabaseName, this.SqlServerInstanceStandardLogin, false);
        }

        public AdjustFirewallRulesRequest GetFirewallRulesRequest()
        {
            // Five inbound rules, all on InterfaceType.Any. TCP covers the five service ports, the
            // SQL Server port and the broker port. UDP covers the registration and discovery
            // multicast ports.
            var portRuleDescriptors = new List<PortRuleDescriptor>
            {
                new PortRuleDescriptor
                {
                    Name = "SIDEXIS 4 Service",
                    Description = "Allow SIDEXIS 4 Service",
                    InterfaceType = InterfaceType.Any,
                    Protocol = Protocol.Tcp,
                    LocalPorts = new PortDescriptor(this.ServiceUriPort, this.ServiceUriSslPort, this.AppServiceUriSslPort, this.SecuredDataServicesPort, this.HighSecuredAppServicesPort),
                },

                new PortRuleDescriptor
                {
                    Name = "SIDEXIS 4 SQL Server Instance",
                    Description = "Allow SIDEXIS 4 SQL Server Instance",
                    InterfaceType = InterfaceType.Any,
                    Protocol = Protocol.Tcp,
                    LocalPorts = new PortDescriptor(this.SqlServerInstancePort),
                },
                new PortRuleDescriptor
                {
                    Name = "Evvovik Registration Server Multicast Port",
                    Description = "Allow Evvovik Registration Server Multicast Port",
                    InterfaceType = InterfaceType.Any,
                    Protocol = Protocol.Udp,
                    LocalPorts = new PortDescriptor(this.ServiceRegistrationMulticastPort),
                },
                new PortRuleDescriptor
                {
                    Name = "SIDEXIS 4 Service Discovery Multicast Port",
                    Description = "Allow SIDEXIS 4 Service Discovery Multicast Port",
                    InterfaceType = InterfaceType.Any,
                    Protocol = Protocol.Udp,
                    LocalPorts = new PortDescriptor(this.ServiceDiscoveryMulticastPort),
                },
                new PortRuleDescriptor
                {
                    Name = "RabbitMQ for SIDEXIS 4",
                    Description = "RabbitMQ notification system for SIDEXIS 4",
                    InterfaceType = InterfaceType.Any,
                    Protocol = Protocol.Tcp,
                    LocalPorts = new PortDescriptor(this.RabbitMqServicePort),
                },
            };

            return new AdjustFirewallRulesRequest(portRuleDescriptors);
        }

        public HibernateConfigurationRequest GetHibernateConfigurationRequest()
        {
            // Both hibernate files share server and database. hibernate.cfg gets the standard
            // login and hibernateS4Adm.cfg the admin login.
            return new HibernateConfigurationRequest(Path.Combine(InstallLocation, "hibernate.cfg"), SqlServerInstanceFullName, DatabaseName, SqlServerInstanceStandardLogin, SqlServerInstanceStandardPassword);
        }

        public HibernateConfigurationRequest GetHibernateAdminConfigurationRequest()
        {
            return new HibernateConfigurationRequest(Path.Combine(InstallLocation, "hibernateS4Adm.cfg"), SqlServerInstanceFullName, DatabaseName, SqlServerInstanceAdminLogin, SqlServerInstanceAdminPassword);
        }

        public ImportDemoDataRequest GetImportDemoDataRequest()
        {
            return new ImportDemoDataRequest(InstallLocation, ServerSetupSource);
        }

        public InstallCertificateRequest GetInstallCertificateRequest()
        {
            // Install and uninstall build an identical request, so the certificate named for
            // removal is the one that was installed.
            return this.GetCertificateRequest();
        }

        public InstallCertificateRequest GetUninstallCertificateRequest()
        {
            return this.GetCertificateRequest();
        }

        InstallCertificateRequest GetCertificateRequest()
        {
            // The service account gets Synchronize, GenericAll and GenericRead rights on the key.
            // The request lists ServiceUriSslPort and AppServiceUriSslPort as its ports.
            return new InstallCertificateRequest("Evvovik.Provisioning.Common.Resources", "Evvovik.Provisioning.Common.Resources.Certificates.SSL.pfx", "c58bafd7236a4ed7540f532721be7c0e2921167b", "Sidexis3G", new CertificateRightsDescriptor[]
            {
                new CertificateRightsDescriptor(new WindowsAccountDescriptor(WindowsServiceUserName), CryptoKeyRights.Synchronize | CryptoKeyRights.GenericAll | CryptoKeyRights.GenericRead),
            }, new [] { this.ServiceUriSslPort, this.AppServiceUriSslPort });
        }

        public MediaShareRequest GetMediaShareRequest()
        {
            // Two share items, each with two access lists. Public share, first list:
            // Administrators and the service account get full control, authenticated users modify.
            // Second list: everyone and the service account get full control. Secure share, first
            // list: LocalSystem, Administrators, the service account and the user running this
            // call, read by SID at call time, get full control. Second list: Administrators and
            // the service account.
            return new MediaShareRequest(
                 new UserCredentials(WindowsServiceUserName, WindowsServicePassword),
                 new SetupMediaShareItem(MediaShare,
                     new List<ShareCredentialDescriptor>
                     {
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WindowsServiceUserName),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.AuthenticatedUserSid),
                             FileSystemRights = FileSystemRights.Modify,
                         },
                     },
                     new List<ShareCredentialDescriptor>
                     {
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.WorldSid),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WindowsServiceUserName),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                     },
                     "SIDEXIS Media Share"),
                 new SetupMediaShareItem(SecureMediaShare,
                     new List<ShareCredentialDescriptor>
                     {
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.LocalSystemSid),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WindowsServiceUserName),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WindowsIdentity.GetCurrent().User),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                     },
                     new List<ShareCredentialDescriptor>
                     {
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                         new ShareCredentialDescriptor
                         {
                             WindowsAccountDescriptor = new WindowsAccountDescriptor(WindowsServiceUserName),
                             FileSystemRights = FileSystemRights.FullControl,
                         },
                     },
                     "SIDEXIS Secure Media Share"),
                this.SecureShareMandatoryFolderList, 
                90000, 
                90000, 
                90000);
        }

        public PersistMigrationStatusRequest GetPersistMigrationStatusRequest()
        {
            // Marks migration as InProgress for the target package and version at
            // DataServicesRootUrl.
            return new PersistMigrationStatusRequest(this.DataServicesRootUrl, false, this.VersionInfo.TargetVersionDescriptor.PackageId, this.VersionInfo.TargetVersionDescriptor.VersionId, MigrationStatus.InProgress);
        }

        public PersistJobDataRequest GetPersistJobDataRequest()
        {
            // Snapshot of the model, written as the provisioning record. PrepareForRepair and
            // PrepareForUpdate read these fields back, so a setting that must survive a repair or
            // update needs an entry here and a read there. StartedAt is local time at call time,
            // and Target is this machine.
            ProvisioningJobDescriptor data = new ProvisioningJobDescriptor
            {
                Id = ServerJobId,
                PackageId = VersionInfo.TargetVersionDescriptor.PackageId,
                Package = VersionInfo.TargetVersionDescriptor.Package,
                VersionId = VersionInfo.TargetVersionDescriptor.VersionId,
                Version = VersionInfo.TargetVersionDescriptor.Version,
                Tenant = VersionInfo.TargetVersionDescriptor.Tenant,
                Target = Environment.MachineName,
                TargetType = TargetType.Server,
                JobType = JobType.Provision,
                StartedAt = DateTime.Now,
                ServiceUriHostName = this.ServiceUriHostName,
                ServiceUriPort = this.ServiceUriPort,
                ServiceUriSslPort = this.ServiceUriSslPort,
                AppServiceUriSslPort = this.AppServiceUriSslPort,
                SecuredDataServicesPort = this.SecuredDataServicesPort,
                HighSecuredAppServicesPort = this.HighSecuredAppServicesPort,
                RabbitMqServicePort = this.RabbitMqServicePort,
                RabbitMqServerName = this.RabbitMqServerName,
                DbServer = this.SqlServer,
                DbSqlServerInstance = this.SqlServerInstanceName,
                DbPort = this.SqlServerInstancePort,
                PdataPath = this.MediaShare.UncPath.ToString(),
                DbBackupTime = this.DbBackupTime,
                DbBackupIntervallHours = this.DbBackupIntervallHours,
                DbBackupRetentionDays = this.DbBackupRetentionDays,
                DbSqlServerAdminUser = this.SqlServerInstanceAdminLogin,
                DbSqlServerAdminPassword = this.SqlServerInstanceAdminPassword,
                DbSqlServerStandardUser = this.SqlServerInstanceStandardLogin,
                DbSqlServerStandardPassword = this.SqlServerInstanceStandardPassword,
                DbSqlServerIsIntegratedSecurityAvailable = this.DatabaseServerUseIntegratedSecurity,
                DbSqlServerSeedUser = this.DatabaseServerSeedUserName,
                DbSqlServerSeedPassword = this.DatabaseServerSeedPassword,
                DbBackupShare = this.DbBackupShare,
                SecurePDataPath = this.SecureMediaShare.UncPath.ToString(),
            };

            return new PersistJobDataRequest(this.DataServicesRootUrl, this.VersionInfo.TargetVersionDescriptor.PackageId, this.VersionInfo.TargetVersionDescriptor.VersionId, data);
        }

        public PopulateDatabaseRequest GetPopulateDatabaseRequest()
        {
            // Database scripts are expected under Provisioning\Database on the public share's UNC
            // path. Population uses the admin descriptor with the target and supported version
            // descriptors.
            return new PopulateDatabaseRequest(this.PopulateDatabaseMasterDatabaseDescriptor, this.TargetDatabaseDescriptor, this.VersionInfo.TargetVersionDescriptor, this.VersionInfo.SupportedVersionDescriptors, Path.Combine(this.MediaShare.UncPath.ToString(), "Provisioning", "Database"), SqlServerInstanceFullName, DatabaseName);
        }

        public PopulateLegacyDatabaseRequest GetPopulateLegacyDatabaseRequest()
        {
            // Same admin connection, applying the fixed UpgradeLegacy_0_4.0.sql script to the
            // legacy database.
            return new PopulateLegacyDatabaseRequest(PopulateDatabaseMasterDatabaseDescriptor, TargetLegacyDatabaseDescriptor, Path.Combine(this.MediaShare.UncPath.ToString(), "Provisioning", "Database", "UpgradeLegacy_0_4.0.sql"), SqlServerInstanceFullName, LegacyDatabaseName);
        }

        public PopulateMediaShareRequest GetPopulateMediaShareRequest()
        {
            // The secure move blacklist and any station-specific deployments are passed along with
            // both shares.
            return new PopulateMediaShareRequest(
                ServerSetupSource, 
                MediaShare, 
                SecureMediaShare,
                SecureShareMoveFolderBlackList,
                GetStationSpecificConfigurationFileDeployment().ToArray());
        }

        private IEnumerable<StationSpecificConfigurationDeploymentDescriptor> GetStationSpecificConfigurationFileDeployment()
        {

            // Yields the layout file copy only for updates from a version below 4.3.2. Example: an
            // update from 4.3.1 yields one descriptor; an update from 4.3.2, or any other mode,
            // yields none.
            if (ProvisioningMode is ProvisioningMode.Update && PreviouslyInstalledS4VersionOrDefault < _sidexis4V432)
            {
                yield return new StationSpecificConfigurationDeploymentDescriptor("LayoutConfiguration.xml", StationSpecificConfigurationDeploymentAction.Copy);
            }
        }

        public RegisterLegacyStationRequest GetRegisterLegacyStationRequest()
        {
            // Uses the share's local path when it has one and the UNC path otherwise. The UNC path
            // is always passed as the last argument.
            return new RegisterLegacyStationRequest(this.LegacyDatabaseDescriptor, Environment.MachineName, this.MediaShare.LocalPath == LocalPathName.Empty ? this.MediaShare.UncPath.ToString() : this.MediaShare.LocalPath.ToString(), this.MediaShare.UncPath.ToString());
        }

        public RetrieveServerPrerequisitesRequest GetRetrieveServerPrerequisitesRequest(IStateData stateData, WizardStepDescriptor wizardStepDescriptor)
        {
            // Carries the model's current values. Before UpdateFrom, these are the constructor
            // defaults, such as the default ports and MediaShare.Empty.
            return new RetrieveServerPrerequisitesRequest(stateData, wizardStepDescriptor, this.DataServicesRootUrl, this.VersionInfo.TargetVersionDescriptor.PackageId, this.VersionInfo.TargetVersionDescriptor.VersionId, this.TargetS4Version, this.InstallLocation, this.SqlServerInstancePort, this.ServiceUriSslPort, this.AppServiceUriSslPort, this.ServiceUriPort, this.SecuredDataServicesPort, this.HighSecuredAppServicesPort, this.RabbitMqServicePort, this.RabbitMqServerName, this.PrerequisitesDatabaseDescriptor, this.WindowsServiceName, this.XgSqlServerInstanceAdminLogin, this.XgSqlServerInstanceAdminPassword, this.WizardStartTimeStamp, this.MediaShare, SecureMediaShare);
        }

        public CreateWindowsTaskRequest GetCreateSqlServerBackupWindowsTaskRequest()
        {
            string taskName = "SIDEXIS 4 Database Backup";
            string taskClientExeFullName = Path.Combine(InstallLocation, "DatabaseAdministration", "DatabaseAdministration.exe");
            string taskUserName = this.WindowsServiceUserName;
            string taskPassword = this.WindowsServicePassword;
            // The task starts today at DbBackupTime and repeats every day; a null time gives today
            // at midnight. Example: 22:00 gives today at 22:00. DbBackupIntervallHours is not used
            // for the schedule.
            DateTime startDateTime = DateTime.Today.Add(this.DbBackupTime.HasValue ? this.DbBackupTime.Value : new TimeSpan());
            short everyXDays = 1; // every day
            string taskPath = "Evvovik";

            CreateWindowsTaskRequest request = new CreateWindowsTaskRequest(taskName, taskClientExeFullName, taskUserName, taskPassword, startDateTime, everyXDays, taskPath);
            return request;
        }

        public DeleteWindowsTaskRequest GetDeleteSqlServerBackupWindowsTaskRequest()
        {
            // Deletes by the same task name that the create request uses.
            DeleteWindowsTaskRequest request = new DeleteWindowsTaskRequest("SIDEXIS 4 Database Backup");
            return request;
        }

        public SqlServerLoginAdjustmentRequest GetSqlServerLoginAdjustmentRequest()
        {
            // Targets the master database on SqlServer with DEFAULT_SQLSERVER_INSTANCENAME rather
            // than SqlServerInstanceName. The port is omitted when IsOnLocalHost reports the
            // server as local.
            string enduranceSqlServer = this.SqlServer;
            string enduranceInstanceName = DEFAULT_SQLSERVER_INSTANCENAME;
            int? enduranceSqlServerPort = this.SqlServer.IsOnLocalHost() ? null : (int?)this.SqlServerInstancePort;
            DatabaseDescriptor masterDescriptor = this.GenerateMasterDatabaseDescriptor(enduranceSqlServer, enduranceInstanceName, enduranceSqlServerPort, this.DatabaseServerUseIntegratedSecurity, this.DatabaseServerSeedUserName, this.DatabaseServerSeedPassword);
            List<SqlServerAccount> enduranceSqlServerAccounts = new List<SqlServerAccount>();
            // Account list by case. With integrated security, one Windows login per authorised
            // user. With SQL authentication on a local server, one default account. With SQL
            // authentication on a remote server, none.
            if (this.DatabaseServerUseIntegratedSecurity)
            {
                enduranceSqlServerAccounts = this.DatabaseServerAuthorizatedUsers.Select(userName => new SqlServerAccount
                {
                    SqlServerAccountType = SqlServerAccountType.WindowsUserAccount,
                    LoginName = userName,
                    Password = null,
                }).ToList();
            }
            else if (this.SqlServer.IsOnLocalHost())
            {
                enduranceSqlServerAccounts = new List<SqlServerAccount> { new SqlServerAccount() };
            }

            // The two mandatory logins are added unless this is an update from 4.4.1 or later.
            // Example: first installation, repair and an update from 4.4.0 add them; an update
            // from 4.4.1 does not.
            if (ProvisioningMode is not ProvisioningMode.Update || PreviouslyInstalledS4VersionOrDefault < _sidexis4V441)
            {
                enduranceSqlServerAccounts.AddRange(GetSqlServerMandatorySidexisLogins());
            }
            
            SqlServerLoginAdjustmentRequest request = new SqlServerLoginAdjustmentRequest(masterDescriptor, enduranceSqlServerAccounts);
            return request;
        }

        IEnumerable<SqlServerAccount> GetSqlServerMandatorySidexisLogins()
        {
            // Yields a standard-user account and an admin account with their passwords; no login
            // names are set here.
            yield return new SqlServerAccount
            {
                SqlServerAccountType = SqlServerAccountType.User,
                Password = SqlServerInstanceStandardPassword,
            };

            yield return new SqlServerAccount
            {
                SqlServerAccountType = SqlServerAccountType.Admin,
                Password = SqlServerInstanceAdminPassword,
            };
        }


        public LocalSqlServerInstanceTcpPortAdjustmentRequest GetLocalSqlServerInstanceTcpPortAdjustmentRequest()
        {
            // Uses the configured server, instance and port with the restart timeout, which
            // defaults to 60 seconds.
            LocalSqlServerInstanceTcpPortAdjustmentRequest request = new LocalSqlServerInstanceTcpPortAdjustmentRequest()
            {
                SqlServerName = this.SqlServer,
                SqlServerInstanceName = this.SqlServerInstanceName,
                SqlServerTcpPort = this.SqlServerInstancePort,
                RestartSqlServerInstanceTimeoutInSeconds = this.RestartSqlServerInstanceTimeoutInSeconds,
            };

            return request;
        }

        public WindowsServiceRequest GetWindowsServiceRequest()
        {
            // Service registration uses the executable under InstallLocation, the service account
            // and the data services root URL.
            return new WindowsServiceRequest(WindowsServiceName, Path.Combine(InstallLocation, "SidexisRestService.exe"), WindowsServiceUserName, WindowsServicePassword, DataServicesRootUrl, SqlServer, SqlServerInstanceName, "Sidexis Service", 90);
        }

        public UninstallWindowsServiceRequest GetUninstallWindowsServiceRequest()
        {
            return new UninstallWindowsServiceRequest(WindowsServiceName, 90);
        }

        public WindowsUserRequest GetWindowsUserRequest()
        {
            // Creates the same account that the service, the broker configuration and the backup
            // task use.
            return new WindowsUserRequest(WindowsServiceUserName, WindowsServicePassword, true);
        }

        public WriteDeploymentShareRegistryValueRequest GetWriteDeploymentShareRegistryValueRequest()
        {
            // Stores the public share's UNC path under the given registry key path.
            return new WriteDeploymentShareRegistryValueRequest(@"SOFTWARE\Evvovik\SIDEXIS4\Provisioning\DeploymentShare", this.MediaShare.UncPath.ToString());
        }

        public WriteServiceDiscoveryFileRequest GetWriteServiceDiscoveryFileRequest()
        {
            // Writes the discovery file onto the public share with the host and the SSL data
            // services port.
            return new WriteServiceDiscoveryFileRequest(
                Path.Combine(this.MediaShare.UncPath.ToString(), "Setup", "Sidexis4", "servicediscovery.xml"),
                this.ServiceUriHostName,
                this.ServiceUriSslPort);
        }

        public XgServerConfigurationMigrationRequest GetXgServerConfigurationMigrationRequest()
        {
            // Provider files lie under InstallLocation\XG, and the server setup path comes from
            // InstalledXg, which must be non-null. XgMasterDataPath is non-empty only after
            // PrepareForXgMigration.
            var providerInstallLocation = Path.Combine(InstallLocation, "XG");
            var serverSetupPath = this.InstalledXg.InstallLocation;

            return new XgServerConfigurationMigrationRequest(InstallLocation, providerInstallLocation, serverSetupPath, SqlServerInstanceStandardLogin, SqlServerInstanceStandardPassword, XgMasterDataPath, Environment.MachineName);
        }

        public XgVirtualizationRequest GetXgVirtualizationRequest()
        {
            // Passes the XG install folder and the proxy tool path on the public share.
            return new XgVirtualizationRequest(new List<string> { InstalledXg.InstallLocation }, Path.Combine(this.MediaShare.UncPath.ToString(), "Setup", "Sidexis4", "Tools", "SidexisProxy"));
        }

        public RestartWindowsServiceRequest GetRestartWindowsServiceRequest()
        {
            return new RestartWindowsServiceRequest(WindowsServiceName, 90);
        }

        private IEnumerable<UrlReservationInfo> GetUrlReservationInfos()
        {
            // Each reservation uses the + wildcard host so any host name matches, and is granted
            // to the world SID. Paths and ports match the base URLs in
            // GetConfigurationFileRequest.
            yield return new UrlReservationInfo($@"{Uri.UriSchemeHttp}://+:{ServiceUriPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier);
            yield return new UrlReservationInfo($@"{Uri.UriSchemeHttps}://+:{AppServiceUriSslPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier);
            yield return new UrlReservationInfo($@"{Uri.UriSchemeHttps}://+:{ServiceUriSslPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier);
            yield return new UrlReservationInfo($@"{Uri.UriSchemeHttps}://+:{SecuredDataServicesPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier);
            yield return new UrlReservationInfo($@"{Uri.UriSchemeHttps}://+:{HighSecuredAppServicesPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier);
        }

        #region Wizard Step State Data Poco Conversion
        // Wizard Step CerecWarning

        public CerecWarningStateData GetCerecWarningStateData()
        {
            // State data for the wizard step. The matching UpdateModel ignores its input, so
            // nothing returns to the model from this step.
            return new CerecWarningStateData
            {
                ProvisioningMode = ProvisioningMode,
            };
        }

        public void UpdateModel(CerecWarningStateData stateData)
        {
            // do nothing
        }

        // Wizard Step Database

        public DatabaseStateData GetDatabaseServerStateData()
        {
            // The authorised user list is copied, so edits in the wizard reach the model only
            // through UpdateModel.
            return new DatabaseStateData
            {
                ProvisioningMode = ProvisioningMode,
                DbServerName = this.SqlServer,
                DbServerPort = this.SqlServerInstancePort,
                AuthorizationUserList = new List<string>(DatabaseServerAuthorizatedUsers),
                UseIntegratedSecurityCredentials = DatabaseServerUseIntegratedSecurity,
                SeedUserName = DatabaseServerSeedUserName,
                SeedPassword = DatabaseServerSeedPassword,
                CurrentWindowsUser = CurrentWindowsUser,
                SqlServerInstanceDetectionSucceeded = SqlServerInstanceDetectionSucceeded,
            };
        }

        public void UpdateModel(DatabaseStateData stateData)
        {
            // Stores the wizard values as given: the server name is not normalised and the
            // instance name is left unchanged. A null AuthorizationUserList makes AddRange throw
            // after the list has been cleared.
            SqlServer = stateData.DbServerName;
            SqlServerInstancePort = stateData.DbServerPort;
            DatabaseServerAuthorizatedUsers.Clear();
            DatabaseServerAuthorizatedUsers.AddRange(stateData.AuthorizationUserList);
            DatabaseServerUseIntegratedSecurity = stateData.UseIntegratedSecurityCredentials;
            DatabaseServerSeedUserName = stateData.SeedUserName;
            DatabaseServerSeedPassword = stateData.SeedPassword;
        }

        // Wizard Step DatabaseBackup

        public DatabaseBackupStateData GetDatabaseBackupStateData()
        {
            // The backup folder is shown as a Backup subfolder of the public share's UNC path. The
            // remote flag comes from SqlServerIsRemote.
            return new DatabaseBackupStateData
            {
                ProvisioningMode = ProvisioningMode,
                PdataPath = Path.Combine(MediaShare.UncPath.ToString(), "Backup"),
                DbBackupTime = DbBackupTime,
                DbBackupIntervallHours = DbBackupIntervallHours,
                DbBackupRetentionDays = DbBackupRetentionDays,
                DbSqlServer = SqlServer,
                DbSqlServerIsRemote = SqlServerIsRemote,
            };
        }

        public void UpdateModel(DatabaseBackupStateData stateData)
        {
            // Writes back time, retention and share; the interval is not taken from the state
            // data.
            DbBackupTime = stateData.DbBackupTime;
            DbBackupRetentionDays = stateData.DbBackupRetentionDays;
            DbBackupShare = stateData.DbBackupShare;
        }

        // Wizard Step ImportDemoData

        public ImportDemoDataStateData GetImportDemoDataStateData()
        {
            return new ImportDemoDataStateData
            {
                ProvisioningMode = ProvisioningMode,
                ImportDemoData = ImportDemoData,
            };
        }

        public void UpdateModel(ImportDemoDataStateData stateData)
        {
            ImportDemoData = stateData.ImportDemoData;
        }

        // Wizard Step MediaShare

        public MediaShareStateData GetMediaShareStateData()
        {
            return new MediaShareStateData
            {
                ProvisioningMode = ProvisioningMode,
                MediaShare = MediaShare,
                SecureMediaShare = SecureMediaShare,
            };
        }

        public void UpdateModel(MediaShareStateData stateData)
        {
            // Replaces both shares with the wizard's objects; no validation happens here.
            MediaShare = stateData.MediaShare;
            SecureMediaShare = stateData.SecureMediaShare;
        }

        // Wizard Step Summary

        public SummaryStateData GetSummaryStateData()
        {
            return new SummaryStateData
            {
                ProvisioningMode = ProvisioningMode,
                InstallLocation = InstallLocation,
                ServerSetupSource = ServerSetupSource,
            };
        }

        public void UpdateModel(SummaryStateData stateData)
        {
            // Changing InstallLocation here moves every path that later requests derive from it.
            this.InstallLocation = stateData.InstallLocation;
            this.ServerSetupSource = stateData.ServerSetupSource;
        }

        // Wizard Step Welcome

        public WelcomeStateData GetWelcomeStateData()
        {
            // Both share paths are converted to UNC strings for display.
            return new WelcomeStateData
            {
                ProvisioningMode = ProvisioningMode,
                InstalledXg = InstalledXg,
                InstalledS4 = InstalledS4,
                PreviouslyInstalledS4 = PreviouslyInstalledS4,
                PDataPath = this.MediaShare.UncPath.ToString(),
                SecurePDataPath = this.SecureMediaShare.UncPath.ToString()
            };
        }

        public void UpdateModel(WelcomeStateData stateData)
        {
            // do nothing
        }

        // Wizard Step WindowsService

        public WindowsServiceStateData GetWindowsServiceStateData()
        {
            return new WindowsServiceStateData
            {
                ProvisioningMode = ProvisioningMode,
                ServiceName = WindowsServiceName,
                UserName = WindowsServiceUserName,
                Password = WindowsServicePassword,
            };
        }

        public void UpdateModel(WindowsServiceStateData stateData)
        {
            // Only the account name and password change; the service name stays as it is.
            WindowsServiceUserName = stateData.UserName;
            WindowsServicePassword = stateData.Password;
        }
        #endregion
    }
}
