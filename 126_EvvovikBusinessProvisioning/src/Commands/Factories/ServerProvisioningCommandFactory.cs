/*
 * Builds the command objects that drive a server install, upgrade, migration and removal run,
 * reading their settings from shared provisioning models. Each public method marked with the
 * factory attribute opens a read scope on the server model (one method uses the media share
 * model), copies values into a new command and returns it. Nothing is cached, so every call
 * reflects the model as it is at that moment. Two commands carry callbacks that later write the
 * migration status or the restart flag back into the server model. Private helpers supply the
 * lists and strings that paired commands must share, such as firewall rule names, URL
 * reservations, task names and SQL logins, so that undo commands target exactly what setup
 * commands created.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Commands.Attributes;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using Evvovik.Business.Provisioning.Commands.S4Migration;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.CommandHandlers.CommonProvisioning;
using Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning;
using Evvovik.Business.Provisioning.Configuration.Provider;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Global;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models.Access;
using Evvovik.Data.Migration.Operations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    /// <summary>
    /// Exposes one creator per command type. Each creator takes no arguments and gets everything
    /// from the injected model access providers, so it can be called at any point in a run.
    /// </summary>
    public class ServerProvisioningCommandFactory : IContextualCommandFactory
    {
        /// <summary>
        /// Source of every server setting. Reads go through scoped read access; the migration
        /// callbacks write back through ModifyModel or AccessForWrite.
        /// </summary>
        private readonly IModelAccessProvider<ServerProvisioningModel> _modelAccess;
        /// <summary>
        /// Separate model read only by the media share population command. It supplies share paths,
        /// the service account and the station-specific file deployment list.
        /// </summary>
        private readonly IModelAccessProvider<MediaShareProvisioningModel> _mediaShareModelAccess;
        /// <summary>
        /// Used only for the job data deletion command, where connection descriptors are derived
        /// from the install folder rather than the model's SQL fields.
        /// </summary>
        private readonly IDatabaseDescriptorFallbackFactory _databaseDescriptorFallbackFactory;
        /// <summary>
        /// Applied to both descriptors in the configuration file command before their connection
        /// strings are built, so the files receive the protector's output and not the raw
        /// descriptor.
        /// </summary>
        private readonly IDatabaseDescriptorProtector _databaseDescriptorProtector;

        /// <summary>
        /// Every dependency is required. A null argument throws ArgumentNullException here, so no
        /// creator ever has to check its fields for null.
        /// </summary>
        public ServerProvisioningCommandFactory(
            IModelAccessProvider<ServerProvisioningModel> modelAccess,
            IModelAccessProvider<MediaShareProvisioningModel> mediaShareModelAccess,
            IDatabaseDescriptorFallbackFactory databaseDescriptorFallbackFactory,
            IDatabaseDescriptorProtector databaseDescriptorProtector
        )
        {
            _modelAccess = modelAccess ?? throw new ArgumentNullException(nameof(modelAccess));
            _mediaShareModelAccess = mediaShareModelAccess ?? throw new ArgumentNullException(nameof(mediaShareModelAccess));
            _databaseDescriptorFallbackFactory = databaseDescriptorFallbackFactory ?? throw new ArgumentNullException(nameof(databaseDescriptorFallbackFactory));
            _databaseDescriptorProtector = databaseDescriptorProtector ?? throw new ArgumentNullException(nameof(databaseDescriptorProtector));
        }

        [CommandFactoryMethod]
        public PopulateRemoteMediaShareCommand CreatePopulateRemoteMediaShareCommand()
        {
            // The read scope covers the whole object initializer, so every value, including the
            // materialized deployment list, is taken while access is held.
            using (_mediaShareModelAccess.AccessForRead(out MediaShareProvisioningModel mediaShareModel))
            {
                // The impersonation credentials are the media share model's service user. The
                // station-specific deployment sequence is copied with ToArray, so the command
                // holds a fixed list rather than a live query over the model.
                var populateRemoteMediaShareCommand = new PopulateRemoteMediaShareCommand
                {
                    ImpersonationUserCredentials = new UserCredentials(mediaShareModel.WindowsServiceUserName, mediaShareModel.WindowsServiceUserPassword),
                    ServerSetupSourceDirectory = mediaShareModel.ServerSetupSource,
                    PublicMediaShare = mediaShareModel.PublicMediaShare,
                    SecureMediaShare = mediaShareModel.SecureMediaShare,
                    SecureMediaShareMoveBlackList = mediaShareModel.SecureShareMoveFolderBlackList,
                    StationSpecificConfigFileDeploymentDescriptors = mediaShareModel.GetStationSpecificConfigurationFileDeployment().ToArray(),
                    PublicMediaShareWasLocatedOnRootOfDrive = mediaShareModel.PublicMediaShareWasLocatedOnRootOfDrive
                };

                return populateRemoteMediaShareCommand;
            }
        }

        [CommandFactoryMethod]
        public AdjustDuplicatePatientsCommand CreateAdjustDuplicatePatientsCommand()
        {
            // Only the read scope is needed here; the command gets copies of the paths and a
            // finished descriptor, and it does not keep a reference to the model.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // SQL authentication against the main database with the standard user, not the
                // admin. Host, instance and port are passed as separate parts and combined by the
                // builder.
                var databaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbUserCredentials.UserName)
                    .WithPassword(serverModel.S4DbUserCredentials.Password)
                    .Build();

                // The repair script folder is derived from the public share fast path, while the
                // log file goes under the secure share fast path. The two locations therefore come
                // from different model properties.
                var adjustDuplicatePatientsCommand = new AdjustDuplicatePatientsCommand
                {
                    DatabaseDescriptor = databaseDescriptor,
                    PatientAutoRepairScriptFolder = DuplicatePatientsGlobalSettings.GetDuplicatePatientsSqlRepairScriptFolder(serverModel.MediaShareFastPath),
                    PatientAutoRepairLogFileFullName = DuplicatePatientsGlobalSettings.GetDuplicatePatientsLogFullFileName(serverModel.SecureMediaShareFastPath),
                    ImpersonationUserCredentials = new UserCredentials(serverModel.WindowsServiceUserName, serverModel.WindowsServicePassword),
                };

                return adjustDuplicatePatientsCommand;
            }
        }

        [CommandFactoryMethod]
        public XgServerVirtualizationCommand CreateXgServerVirtualizationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Builds a fixed subfolder chain under the public share's Setup folder. The two
                // source files below are looked up directly inside that folder.
                string sidexisProxyFolder = Path.Combine(serverModel.MediaShareFastPath, "Setup", "Sidexis4", "Tools", "SidexisProxy");
                // Only one destination folder is given: the existing legacy install location from
                // the model.
                var sidexisProxyFileCopyCommand = new XgServerVirtualizationCommand
                {
                    DestinationFolders = new List<string>() { serverModel.XgInstallLocation },
                    SidexisProxyFolder = sidexisProxyFolder,
                    SidexisProxyExeSource = Path.Combine(sidexisProxyFolder, "SidexisProxy.exe"),
                    SidexisProxyIniSource = Path.Combine(sidexisProxyFolder, "SidexisProxy.ini")
                };

                return sidexisProxyFileCopyCommand;
            }
        }

        [CommandFactoryMethod]
        public AdjustServerConfigurationFilesCommand CreateAdjustServerConfigurationFilesCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // First descriptor uses the standard user. Its connection string becomes
                // SqlConnectionString in the configuration files.
                var databaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbUserCredentials.UserName)
                    .WithPassword(serverModel.S4DbUserCredentials.Password)
                    .Build();
                // The descriptor passes through the protector before its connection string is
                // built, so the string written to the configuration files is the protector's
                // output and not one built from the raw descriptor.
                var dbConnectionStringHub = _databaseDescriptorProtector.Protect(databaseDescriptor).BuildConnectionString();

                // Same server, instance, port and database as the first descriptor; only the
                // credentials differ, using the admin account for SqlAdminConnectionString.
                var adminDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbAdminCredentials.UserName)
                    .WithPassword(serverModel.S4DbAdminCredentials.Password)
                    .Build();
                var dbConnectionStringDatabaseHub = _databaseDescriptorProtector.Protect(adminDatabaseDescriptor).BuildConnectionString();

                // Copies every endpoint port the service listens on, together with both share
                // locations, the target version and the wizard start time. These values must match
                // the ones used for URL reservations and firewall rules elsewhere in this class,
                // or the service and its ports will disagree.
                var serverConfigurationHandler = new AdjustServerConfigurationFilesCommand
                {
                    InstallLocation = serverModel.InstallLocation,
                    SidexisServerName = serverModel.ServiceUriHostName,
                    CurrentS4Version = serverModel.TargetS4Version,
                    WizardStartTimeStamp = serverModel.WizardStartTimeStamp,
                    DatabasePort = serverModel.SqlServerInstancePort,
                    SslPort = serverModel.ServiceUriSslPort,
                    AppServiceSslPort = serverModel.AppServiceUriSslPort,
                    NonSslPort = serverModel.ServiceUriPort,
                    SecuredDataServicesPort = serverModel.SecuredDataServicesPort,
                    RabbitMqServerName = serverModel.RabbitMqServerName,
                    RabbitMqServicePort = serverModel.RabbitMqServicePort,
                    HighSecuredAppServicesPort = serverModel.HighSecuredAppServicesPort,
                    MediaShare = serverModel.MediaShare,
                    SecureMediaShare = serverModel.SecureMediaShare,
                    SqlServerName = serverModel.SqlServer,
                    SqlConnectionString = dbConnectionStringHub,
                    SqlAdminConnectionString = dbConnectionStringDatabaseHub,
                    ImpersonationUserCredentials = new UserCredentials(serverModel.WindowsServiceUserName, serverModel.WindowsServicePassword),
                };

                return serverConfigurationHandler;
            }
        }

        /// <summary>
        /// No read scope is opened here; the helper opens its own scope while it is enumerated.
        /// </summary>
        [CommandFactoryMethod]
        public AdjustS4ServerFirewallRulesCommand CreateAdjustServerFirewallRulesCommand()
        {
            // ToList enumerates the helper at once. The helper's read scope is therefore entered
            // and released inside this call, before the command is returned.
            return new AdjustS4ServerFirewallRulesCommand { PortRuleDescriptors = ProvideServerFirewallPortRuleDescriptors().ToList() };
        }

        [CommandFactoryMethod]
        public SetupSidexis4DatabaseCommand CreateSetupSidexis4DatabaseCommand()
        {
            // The master descriptor comes from the model's entered seed sysadmin credentials.
            // Database creation and user adjustment therefore run with those rights, not with the
            // standard or admin accounts.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                var databaseDescriptor = serverModel.CreateEnteredSeedSysAdminMasterDatabaseDescriptor();

                // The owner login is the fixed built-in sysadmin name. The adjustment list grants
                // the standard user reader and writer roles with this database as its default, and
                // the drop list removes two fixed legacy users from it.
                return new SetupSidexis4DatabaseCommand
                {
                    MasterDatabaseDescriptor = databaseDescriptor,
                    DatabaseName = serverModel.DatabaseName,
                    DatabaseOwnerLoginName = "sa",
                    DatabaseUserAdjustmentDescriptors = GetSidexis4DatabaseUserAdjustmentDescriptors(serverModel).ToArray(),
                    UserDropDescriptors = GetSidexis4DatabaseUserDropDescriptors().ToArray()
                };
            }
        }

        [CommandFactoryMethod]
        public CreateSqlServerBackupWindowsTaskCommand CreateCreateSqlServerBackupWindowsTaskCommand()
        {
            // The task name must equal the name in the matching delete command, because deletion
            // looks the task up by name only.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The task runs the administration tool from the install folder with a backup
                // switch, under the service account, once a day.
                return new CreateSqlServerBackupWindowsTaskCommand
                {
                    Name = "SIDEXIS 4 Database Backup",
                    ExecutingProgram = Path.Combine(serverModel.InstallLocation, "DatabaseAdministration", "DatabaseAdministration.exe"),
                    CommandLineArguments = "-dbbackup",
                    Account = serverModel.WindowsServiceUserName,
                    Password = serverModel.WindowsServicePassword,
                    TimeOfDay = DateTime.Today.Add(serverModel.DbBackupTime ?? default(TimeSpan)),
                    DaysInterval = 1,
                    TaskAuthor = "Evvovik"
                };
            }
        }

        [CommandFactoryMethod]
        public CreateDbMaintenanceWindowsTaskCommand CreateCreateDbMaintenanceWindowsTaskCommand()
        {
            // Shares the backup schedule base so that maintenance always lands one hour after the
            // backup time.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                return new CreateDbMaintenanceWindowsTaskCommand
                {
                    Name = "SIDEXIS 4 Database Maintenance",
                    ExecutingProgram = Path.Combine(serverModel.InstallLocation, "DatabaseAdministration", "DatabaseAdministration.exe"),
                    CommandLineArguments = "-dbmaintenance",
                    Account = serverModel.WindowsServiceUserName,
                    Password = serverModel.WindowsServicePassword,
                    TimeOfDay = DateTime.Today.Add(serverModel.DbBackupTime ?? default(TimeSpan)).AddHours(+1),
                    DaysInterval = 14,
                    TaskAuthor = "Evvovik"
                };
            }
        }

        [CommandFactoryMethod]
        public CreateDbCleanupWindowsTaskCommand CreateCreateDbCleanupWindowsTaskCommand()
        {
            // Runs one hour before the backup, daily, using the same tool with a different switch.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                return new CreateDbCleanupWindowsTaskCommand
                {
                    Name = "SIDEXIS 4 Database Cleanup",
                    ExecutingProgram = Path.Combine(serverModel.InstallLocation, "DatabaseAdministration", "DatabaseAdministration.exe"),
                    CommandLineArguments = "-outdatedorders",
                    Account = serverModel.WindowsServiceUserName,
                    Password = serverModel.WindowsServicePassword,
                    TimeOfDay = DateTime.Today.Add(serverModel.DbBackupTime ?? default(TimeSpan)).AddHours(-1),
                    DaysInterval = 1,
                    TaskAuthor = "Evvovik"
                };
            }
        }

        [CommandFactoryMethod]
        public DbMigrationCommand CreateDBMigrationCommand()
        {
            // IsMigrationRestart and VersionInfo are read here at creation time. A restart flag
            // written later through the started-command callback is not seen by a command that was
            // already created.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Both configuration file paths sit directly in the install folder. The command
                // receives them as plain strings.
                var s4AdmPath = Path.Combine(serverModel.InstallLocation, "hibernateS4Adm.cfg");
                var xgPath = Path.Combine(serverModel.InstallLocation, "hibernateXG.cfg");

                // Arguments are positional: secure share fast path, this machine's name, the two
                // configuration paths, the restart flag, the version info and the status callback.
                return new DbMigrationCommand(serverModel.SecureMediaShare.FastPath, Environment.MachineName, s4AdmPath, xgPath, serverModel.IsMigrationRestart, serverModel.VersionInfo,
                    migrationStatus =>
                    {
                        // The callback runs whenever the command reports a status, after this read
                        // scope has already been disposed. It takes its own write access through
                        // ModifyModel to store the value that the persist-status command later
                        // reads.
                        _modelAccess.ModifyModel(serverWriteModel =>
                        {
                            serverWriteModel.MigrationStatus = migrationStatus;
                        });
                    });
            }
        }

        [CommandFactoryMethod]
        public DeleteServerJobDataCommand CreateDeleteServerJobDataCommand()
        {
            // Package and version identifiers come from the target version descriptor, so
            // VersionInfo and its TargetVersionDescriptor must be set before this is called.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                return new DeleteServerJobDataCommand
                {
                    PackageId = serverModel.VersionInfo.TargetVersionDescriptor.PackageId,
                    VersionId = serverModel.VersionInfo.TargetVersionDescriptor.VersionId,
                    ProvisioningJobId = serverModel.ServerJobId,
                    ServerName = serverModel.ServiceUriHostName,
                    ServicePort = serverModel.ServiceUriPort,
                    DatabaseDescriptors = _databaseDescriptorFallbackFactory.Build(serverModel.InstallLocation),
                };
            }
        }

        [CommandFactoryMethod]
        public DeleteServerUrlReservationCommand CreateDeleteServerUrlReservationCommand()
        {
            // Uses the same reservation list as the recreate command, so deletion removes exactly
            // the five URLs that setup registers.
            return new DeleteServerUrlReservationCommand { UrlReservationInfos = GetUrlReservationInfos() };
        }

        [CommandFactoryMethod]
        public DeleteSqlServerBackupWindowsTaskCommand CreateDeleteSqlServerBackupWindowsTaskCommand()
        {
            // Must match the name used in the backup task creator; it is the only key the delete
            // command gets.
            return new DeleteSqlServerBackupWindowsTaskCommand { Name = "SIDEXIS 4 Database Backup" };
        }

        [CommandFactoryMethod]
        public DeleteDbMaintenanceWindowsTaskCommand CreateDeleteDbMaintenanceWindowsTaskCommand()
        {
            // Must match the maintenance task name used at creation.
            return new DeleteDbMaintenanceWindowsTaskCommand { Name = "SIDEXIS 4 Database Maintenance" };
        }

        [CommandFactoryMethod]
        public DeleteDbCleanupWindowsTaskCommand CreateDeleteDbCleanupWindowsTaskCommand()
        {
            // Must match the cleanup task name used at creation.
            return new DeleteDbCleanupWindowsTaskCommand { Name = "SIDEXIS 4 Database Cleanup" };
        }

        [CommandFactoryMethod]
        public GeneratePreviewsCommand CreateGeneratePreviewsCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Settings hold a single external tool entry that points to the preview generator
                // in the install folder. The model's GeneratePreviewImages value is passed to the
                // command alongside these settings.
                var generatePreviewsModelSettings = new GeneratePreviewsModelSettings()
                {
                    Key = ModelKey.GeneratePreviews,
                    ExternalToolSettings = new[]
                    {
                        new VelnoLin.Business.Provisioning.Configuration.Settings.ExternalToolSettings
                        {
                            Key = ExternalToolKey.PreviewImageGenerator,
                            Name = "Preview Image Generator",
                            Path = Path.Combine(serverModel.InstallLocation, "PreviewImageGenerator.exe")
                        }
                    }
                };

                return new GeneratePreviewsCommand(serverModel.GeneratePreviewImages, generatePreviewsModelSettings);
            }
        }

        [CommandFactoryMethod]
        public ImportDemoDataCommand CreateImportDemoDataCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Both paths are built without existence checks: the program file from the install
                // folder and the demo data folder from the setup source's Tools folder.
                return new ImportDemoDataCommand
                {
                    SidexisExe = Path.Combine(serverModel.InstallLocation, "Sidexis4.exe"),
                    DemoDataFolder = Path.Combine(serverModel.ServerSetupSource, "Tools", "DemoDB")
                };
            }
        }

        [CommandFactoryMethod]
        public InstallCertificateCommand CreateInstallCertificateCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Values here must stay identical to those in the uninstall creator, which
                // identifies the same certificate by thumbprint and the same ports.
                return new InstallCertificateCommand
                {
                    CertificateAssembly = "Evvovik.Provisioning.Common.Resources", // Workaround is used here since we need a separate assembly that contains certificates.  The certificates need to be in an assembly that is not impacted by VelnoLin 
                    CertificateResource = "Evvovik.Provisioning.Common.Resources.Certificates.SSL.pfx",
                    CertificateThumbPrint = "c58bafd7236a4ed7540f532721be7c0e2921167b",
                    CertificatePassword = "<certificate-password>",
                    CertificateRights = new[]
                    {
                        new CertificateRightsDescriptor(new WindowsAccountDescriptor(serverModel.WindowsServiceUserName), CryptoKeyRights.Synchronize | CryptoKeyRights.GenericAll | CryptoKeyRights.GenericRead),
                    },
                    SslPorts = new[]
                    {
                        serverModel.ServiceUriSslPort,
                        serverModel.AppServiceUriSslPort,
                    },
                };
            }
        }

        [CommandFactoryMethod]
        public SetupLegacyDatabaseCommand CreateSetupLegacyDatabaseCommand()
        {
            // Same shape as the main database setup, but it targets the legacy database name and
            // uses a different user list.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                var databaseDescriptor = serverModel.CreateEnteredSeedSysAdminMasterDatabaseDescriptor();

                // Adjustments give the legacy fixed login reader and writer roles with this
                // database as its default, and give the standard user the same roles without
                // making it the default. Only one fixed user is dropped.
                return new SetupLegacyDatabaseCommand
                {
                    MasterDatabaseDescriptor = databaseDescriptor,
                    DatabaseName = serverModel.LegacyDatabaseName,
                    DatabaseOwnerLoginName = "sa",
                    DatabaseUserAdjustmentDescriptors = GetLegacyDatabaseUserAdjustmentDescriptors(serverModel).ToArray(),
                    UserDropDescriptors = GetLegacyDatabaseUserDropDescriptors().ToArray()
                };
            }
        }

        [CommandFactoryMethod]
        public LegacyDatabaseRestoreCommand CreateLegacyDatabaseRestoreCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The backup file path is split into folder and file name, for example
                // C:\Backup\x.bak becomes folder C:\Backup and file x.bak. The same descriptor
                // object is used as both source and target location.
                var transferLocation = new TransferLocationDescriptor
                {
                    Folder = Path.GetDirectoryName(serverModel.XGBackupFilePath),
                    FileName = Path.GetFileName(serverModel.XGBackupFilePath)
                };

                // The source name and RestoreDatabaseName below are the same fixed string, so the
                // backup is restored under its original name.
                var sourceDatabase = new SourceDatabaseDescriptor("PDATA_SQLEXPRESS");
                // Restore runs against master using the admin credentials rather than the seed
                // sysadmin.
                var masterDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithMasterDatabaseName()
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbAdminCredentials.UserName)
                    .WithPassword(serverModel.S4DbAdminCredentials.Password)
                    .Build();

                return new LegacyDatabaseRestoreCommand
                {
                    MasterDatabaseDescriptor = masterDatabaseDescriptor,
                    TargetLocation = transferLocation,
                    SourceLocation = transferLocation,
                    SourceDatabaseDescriptor = sourceDatabase,
                    PdataPath = serverModel.MediaShareFastPath,
                    RestoreDatabaseName = "PDATA_SQLEXPRESS"
                };
            }
        }

        [CommandFactoryMethod]
        public PersistMigrationStatusCommand CreatePersistMigrationStatusCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // A single data source string is used here instead of separate host, instance and
                // port builder calls.
                var sqlInstanceFullName = GetSqlInstanceFullName(serverModel);

                var databaseDescriptor = new SqlServerDatabaseDescriptorBuilder().WithDataSource(sqlInstanceFullName)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbUserCredentials.UserName)
                    .WithPassword(serverModel.S4DbUserCredentials.Password)
                    .Build();

                // MigrationStatus is copied at creation time. It holds whatever the migration
                // callback last stored through ModifyModel, and later updates are not reflected in
                // this command.
                return new PersistMigrationStatusCommand
                {
                    DatabaseDescriptor = databaseDescriptor,
                    MigrationStatus = serverModel.MigrationStatus
                };
            }
        }

        [CommandFactoryMethod]
        public PersistMigrationStatusStartedCommand CreatePersistMigrationStatusStartedCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Same data source and standard user credentials as the persist-status creator.
                var sqlInstanceFullName = GetSqlInstanceFullName(serverModel);
                var databaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithDataSource(sqlInstanceFullName)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbUserCredentials.UserName)
                    .WithPassword(serverModel.S4DbUserCredentials.Password)
                    .Build();

                // The callback runs later, after this read scope is closed. It opens its own write
                // scope to store the restart flag that CreateDBMigrationCommand passes to the
                // migration command when that command is created.
                return new PersistMigrationStatusStartedCommand(databaseDescriptor, isMigrationRestart =>
                    {
                        using (_modelAccess.AccessForWrite(out ServerProvisioningModel serverWriteModel))
                        {
                            serverWriteModel.IsMigrationRestart = isMigrationRestart;
                        }
                    });
            }
        }

        [CommandFactoryMethod]
        public PersistIntermediateServerJobDataCommand CreatePersistServerJobDataBySqlCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Builds a fresh descriptor each call, so StartedAt is the time of this call.
                var provisioningJobDescriptor = CreateProvisioningJobDescriptor(serverModel);

                // The status is set only for this intermediate save; the final job data command
                // leaves JobStatus as the descriptor builder left it.
                provisioningJobDescriptor.JobStatus = JobStatus.InProgress;

                // Host, port and standard user credentials are passed as separate values, and the
                // command connects with them itself; no instance name is included.
                return new PersistIntermediateServerJobDataCommand
                {
                    SqlServerHostName = serverModel.SqlServer,
                    SqlServerPort = serverModel.SqlServerInstancePort,
                    SqlServerUserName = serverModel.S4DbUserCredentials.UserName,
                    SqlServerUserPassword = serverModel.S4DbUserCredentials.Password,
                    ProvisioningJobDescriptor = provisioningJobDescriptor
                };
            }
        }

        [CommandFactoryMethod]
        public PersistServerJobDataCommand CreatePersistServerJobDataCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                var provisioningJobDescriptor = CreateProvisioningJobDescriptor(serverModel);

                // The job data is sent to the https data services root built from the host name
                // and SSL port.
                var dataServicesRootUrl = GetDataServicesRootUrl(serverModel);

                return new PersistServerJobDataCommand
                {
                    DataServicesRootUrl = dataServicesRootUrl,
                    PackageId = serverModel.VersionInfo.TargetVersionDescriptor.PackageId,
                    VersionId = serverModel.VersionInfo.TargetVersionDescriptor.VersionId,
                    ProvisioningJobDescriptor = provisioningJobDescriptor
                };
            }
        }

        [CommandFactoryMethod]
        public S4AdminUserConfigurationCommand CreateS4AdminUserConfigurationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Connects to the main database as the standard user. The admin password from the
                // model is passed separately for the command to apply.
                var databaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbUserCredentials.UserName)
                    .WithPassword(serverModel.S4DbUserCredentials.Password)
                    .Build();

                return new S4AdminUserConfigurationCommand
                {
                    SidexisDatabaseDescriptor = databaseDescriptor,
                    S4AdminPassword = serverModel.S4AdminPassword
                };
            }
        }

        [CommandFactoryMethod]
        public PopulateDatabaseCommand CreatePopulateDatabaseCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The full instance name is passed alongside the descriptors as
                // FullyQualifiedInstanceName.
                var sqlInstanceFullName = GetSqlInstanceFullName(serverModel);
                // The master and target descriptors both use the admin credentials; only the
                // database name differs.
                var masterDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithMasterDatabaseName()
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbAdminCredentials.UserName)
                    .WithPassword(serverModel.S4DbAdminCredentials.Password)
                    .Build();

                var targetDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.DatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel. S4DbAdminCredentials.UserName)
                    .WithPassword(serverModel.S4DbAdminCredentials.Password)
                    .Build();

                // The script folder is Provisioning\Database under the public share fast path. The
                // target and supported versions come from VersionInfo, which must be set
                // beforehand.
                return new PopulateDatabaseCommand
                {
                    MasterDatabaseDescriptor = masterDatabaseDescriptor,
                    TargetDatabaseDescriptor = targetDatabaseDescriptor,
                    TargetVersion = serverModel.VersionInfo.TargetVersionDescriptor,
                    SupportedVersions = serverModel.VersionInfo.SupportedVersionDescriptors,
                    ScriptFilePath = Path.Combine(serverModel.MediaShareFastPath, "Provisioning", "Database"),
                    FullyQualifiedInstanceName = sqlInstanceFullName,
                    Database = serverModel.DatabaseName
                };
            }
        }

        [CommandFactoryMethod]
        public PopulateLegacyDatabaseCommand CreatePopulateLegacyDatabaseCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Mirrors the main populate command but points at the legacy database and a single
                // fixed upgrade script.
                var sqlInstanceFullName = GetSqlInstanceFullName(serverModel);
                var masterDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithMasterDatabaseName()
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbAdminCredentials.UserName)
                    .WithPassword(serverModel.S4DbAdminCredentials.Password)
                    .Build();

                var targetDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.LegacyDatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbAdminCredentials.UserName)
                    .WithPassword(serverModel.S4DbAdminCredentials.Password)
                    .Build();

                // A single script file path is given instead of a folder. It is located under the
                // public share's Provisioning\Database folder.
                return new PopulateLegacyDatabaseCommand
                {
                    MasterDatabaseDescriptor = masterDatabaseDescriptor,
                    TargetDatabaseDescriptor = targetDatabaseDescriptor,
                    ScriptFilePathAndName = Path.Combine(serverModel.MediaShareFastPath, "Provisioning", "Database", "UpgradeLegacy_0_4.0.sql"),
                    FullyQualifiedInstanceName = sqlInstanceFullName,
                    Database = serverModel.LegacyDatabaseName
                };
            }
        }

        [CommandFactoryMethod]
        public RecreateServerUrlReservationsCommand CreateRecreateServerUrlReservationsCommand()
        {
            // Shares its reservation list with the delete command; see GetUrlReservationInfos.
            return new RecreateServerUrlReservationsCommand { UrlReservationInfos = GetUrlReservationInfos() };
        }

        private string GetDataServicesRootUrl(ServerProvisioningModel serverModel) =>
            $"https://{serverModel.ServiceUriHostName}:{serverModel.ServiceUriSslPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5";

        /// <summary>
        /// Example: server srv01, instance SQLEXPRESS, port 1433 gives srv01\SQLEXPRESS,1433. A
        /// port of 0 or below drops the ",port" suffix, giving srv01\SQLEXPRESS.
        /// </summary>
        private string GetSqlInstanceFullName(ServerProvisioningModel serverModel) =>
            serverModel.SqlServerInstancePort > 0
                ? $"{serverModel.SqlServer}\\{serverModel.SqlServerInstanceName},{serverModel.SqlServerInstancePort}"
                : $"{serverModel.SqlServer}\\{serverModel.SqlServerInstanceName}";

        /// <summary>
        /// Returns four or five accounts in a fixed order. The current Windows user is added as SQL
        /// admin first, but only when the SQL server host is this machine.
        /// </summary>
        private IEnumerable<SqlServerAccount> GetReCreateSqlServerAccounts(ServerProvisioningModel model)
        {
            if (VelnoLin.Infrastructure.Core.NetworkHostHandler.IsOnLocalHost(model.SqlServer))
            {
                yield return new SqlServerAccount { SqlServerAccountType = SqlServerAccountType.SqlAdmin, LoginName = model.CurrentWindowsUser };
            }

            // A fixed legacy standard login, followed by the model's standard, admin and service
            // accounts. The service account is added as an admin login.
            yield return new SqlServerAccount { SqlServerAccountType = SqlServerAccountType.SqlStandard, LoginName = "SXUser", Password = "<sxuser-password>" };
            yield return new SqlServerAccount { SqlServerAccountType = SqlServerAccountType.SqlStandard, LoginName = model.S4DbUserCredentials.UserName, Password = model.S4DbUserCredentials.Password };
            yield return new SqlServerAccount { SqlServerAccountType = SqlServerAccountType.SqlAdmin, LoginName = model.S4DbAdminCredentials.UserName, Password = model.S4DbAdminCredentials.Password };
            yield return new SqlServerAccount { SqlServerAccountType = SqlServerAccountType.SqlAdmin, LoginName = model.S4DbServiceCredentials.UserName, Password = model.S4DbServiceCredentials.Password };
        }

        /// <summary>
        /// The server-level drop list holds one fixed legacy admin login.
        /// </summary>
        private IEnumerable<string> GetDropSqlServerAccounts()
        {
            yield return "SXAdmin";
        }

        /// <summary>
        /// The legacy database keeps its fixed standard login as the default-database user. The
        /// model's standard user is added without changing its default database.
        /// </summary>
        private static IEnumerable<SetupDatabaseUserDescriptor> GetLegacyDatabaseUserAdjustmentDescriptors(ServerProvisioningModel serverProvisioningModel)
        {
            yield return new SetupDatabaseUserDescriptor
            {
                UserName = "SXUser",
                IsDefaultDatabaseForLogin = true,
                DatabaseRoles = new SqlServerDatabaseRoleNames[] { SqlServerDatabaseRoleNames.DataReader, SqlServerDatabaseRoleNames.DataWriter }
            };

            yield return new SetupDatabaseUserDescriptor
            {
                UserName = serverProvisioningModel.S4DbUserCredentials.UserName,
                IsDefaultDatabaseForLogin = false,
                DatabaseRoles = new SqlServerDatabaseRoleNames[] { SqlServerDatabaseRoleNames.DataReader, SqlServerDatabaseRoleNames.DataWriter }
            };
        }

        private static IEnumerable<string> GetLegacyDatabaseUserDropDescriptors()
        {
            yield return "SXAdmin";
        }

        /// <summary>
        /// Only the model's standard user is set up in the main database, and it gets that database
        /// as its default.
        /// </summary>
        private static IEnumerable<SetupDatabaseUserDescriptor> GetSidexis4DatabaseUserAdjustmentDescriptors(ServerProvisioningModel serverProvisioningModel)
        {
            yield return new SetupDatabaseUserDescriptor
            {
                UserName = serverProvisioningModel.S4DbUserCredentials.UserName,
                IsDefaultDatabaseForLogin = true,
                DatabaseRoles = new SqlServerDatabaseRoleNames[] { SqlServerDatabaseRoleNames.DataReader, SqlServerDatabaseRoleNames.DataWriter }
            };
        }

        /// <summary>
        /// Both fixed legacy logins are removed as users from the main database, while the legacy
        /// database drops only the admin one.
        /// </summary>
        private static IEnumerable<string> GetSidexis4DatabaseUserDropDescriptors()
        {
            yield return "SXUser";
            yield return "SXAdmin";
        }

        /// <summary>
        /// Opens its own read scope so callers need none. The list is built eagerly, so the scope
        /// is closed before the list is returned.
        /// </summary>
        private List<UrlReservationInfo> GetUrlReservationInfos()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Five reservations, all granted to the world SID. Only ServiceUriPort is plain
                // http. The + host wildcard matches any host name on that port. Changing a port or
                // path here requires the matching change to the root URL or certificate ports.
                return new List<UrlReservationInfo>
                {
                    new UrlReservationInfo($"http://+:{serverModel.ServiceUriPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier),
                    new UrlReservationInfo($"https://+:{serverModel.AppServiceUriSslPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier),
                    new UrlReservationInfo($"https://+:{serverModel.ServiceUriSslPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier),
                    new UrlReservationInfo($"https://+:{serverModel.SecuredDataServicesPort}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier),
                    new UrlReservationInfo($"https://+:{serverModel.HighSecuredAppServicesPort}/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", WindowsSecurityIdentifier.WorldSecurityIdentifier)
                };    
            }
        }

        /// <summary>
        /// This is a lazy iterator. The read scope is held only while the TCP rule is produced and
        /// is disposed once the consumer moves past it. The two UDP rules use fixed ports and do
        /// not touch the model.
        /// </summary>
        private IEnumerable<PortRuleDescriptor> ProvideServerFirewallPortRuleDescriptors()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                //TCP ports
                yield return new PortRuleDescriptor
                {
                    Name = "SIDEXIS 4 Service",
                    Description = "Allow SIDEXIS 4 Service",
                    InterfaceType = InterfaceType.All,
                    Protocol = Protocol.Tcp,
                    LocalPorts = new PortDescriptor(serverModel.ServiceUriPort, serverModel.ServiceUriSslPort, serverModel.AppServiceUriSslPort, serverModel.SecuredDataServicesPort, serverModel.HighSecuredAppServicesPort)
                };
            }

            //UDP ports
            yield return new PortRuleDescriptor
            {
                Name = "Evvovik Registration Server Multicast Port",
                Description = "Allow Evvovik Registration Server Multicast Port",
                InterfaceType = InterfaceType.All,
                Protocol = Protocol.Udp,
                LocalPorts = new PortDescriptor(2222)
            };

            // Second fixed UDP multicast port. Rule names are the only key used by the remove
            // command.
            yield return new PortRuleDescriptor
            {
                Name = "SIDEXIS 4 Service Discovery Multicast Port",
                Description = "Allow SIDEXIS 4 Service Discovery Multicast Port",
                InterfaceType = InterfaceType.All,
                Protocol = Protocol.Udp,
                LocalPorts = new PortDescriptor(9050)
            };
        }

        [CommandFactoryMethod]
        public RegisterLegacyServerStationCommand CreateRegisterLegacyServerStationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The same root URL as the job data and service commands, so all of them address
                // one endpoint.
                var dataServicesRootUrl = GetDataServicesRootUrl(serverModel);
                // The station name is this machine. The data path is the public share fast path,
                // and the master data path is that share's UNC form.
                return new RegisterLegacyServerStationCommand { DataServicesRootUrl = dataServicesRootUrl, StationName = Environment.MachineName, DataPath = serverModel.MediaShareFastPath, MasterDataPath = serverModel.MediaShare.UncPath.ToString() };
            }
        }

        [CommandFactoryMethod]
        public RemoveS4ServerFirewallRulesCommand CreateRemoveS4ServerFirewallRulesCommand()
        {
            // Enumerates the full rule helper and keeps only the names, so the model is read for
            // the TCP rule even though its ports are discarded here.
            return new RemoveS4ServerFirewallRulesCommand { FirewallRuleNames = ProvideServerFirewallPortRuleDescriptors().Select(portRule => portRule.Name).ToArray() };
        }

        [CommandFactoryMethod]
        public RestartWindowsServiceCommand CreateRestartWindowsServiceCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The wait period is taken from the model's restart timeout setting.
                return new RestartWindowsServiceCommand { ServiceName = serverModel.WindowsServiceName, WaitPeriod = serverModel.RestartSidexisRestServiceTimeOutInSec };
            }
        }

        [CommandFactoryMethod]
        public SaveLicenseKeyCommand CreateSaveLicenseKeyCommand()
        {
            // The impersonation user is the service account, so the key is written with that
            // account's rights.
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The license key goes under the secure share's Configuration\Global, the folder
                // from which cleanup deletes LorveLorConfiguration.xml. Only that one file is deleted
                // there.
                return new SaveLicenseKeyCommand
                {
                    ImpersonationUserCredentials = new UserCredentials(serverModel.WindowsServiceUserName, serverModel.WindowsServicePassword),
                    LicenseKey = serverModel.LicenseKey,
                    ConfigurationRoot = Path.Combine(serverModel.SecureMediaShareFastPath, "Configuration", "Global")
                };
            }
        }

        [CommandFactoryMethod]
        public SidexisXgComServerUnregistrationCommand CreateSidexisXgComUnregistrationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {

                // Arguments is the legacy install location, passed to the unregister batch file,
                // which runs with the XG folder of the new install as its working directory.
                return new SidexisXgComServerUnregistrationCommand
                {
                    Arguments = serverModel.XgInstallLocation,
                    BatchFile = Path.Combine(serverModel.InstallLocation, "XG", "unregisterXG.bat"),
                    WorkingDirectory = Path.Combine(serverModel.InstallLocation, "XG")
                };
            }
        }

        [CommandFactoryMethod]
        public ServerComRegistrationCommand CreateServerComRegistrationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The registration batch file receives a fixed tool name as its argument. The COM
                // application is identified by a fixed GUID and name, and it runs as the service
                // account.
                return new ServerComRegistrationCommand
                {
                    Arguments = "regasm64.exe",
                    BatchFile = Path.Combine(serverModel.InstallLocation, "XG", "register3G.bat"),
                    WorkingDirectory = Path.Combine(serverModel.InstallLocation, "XG"),
                    ComApplicationId = new Guid("A18DA11D-3CBC-4614-8D64-955818822CAF"),
                    ComApplicationName = "SIDEXISNG.OptionsManager",
                    ComApplicationUser = serverModel.WindowsServiceUserName
                };
            }
        }

        [CommandFactoryMethod]
        public ServerComUnregistrationCommand CreateServerComUnregistrationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Same batch folder as registration, with the install location passed as the
                // argument.
                return new ServerComUnregistrationCommand
                {
                    Arguments = serverModel.InstallLocation ?? "",
                    BatchFile = Path.Combine(serverModel.InstallLocation, "XG", "unregister3G.bat"),
                    WorkingDirectory = Path.Combine(serverModel.InstallLocation, "XG")
                };
            }
        }

        [CommandFactoryMethod]
        public SqlServerLoginAdjustmentCommand CreateSqlServerLoginAdjustmentCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Runs against master with the seed sysadmin credentials the user entered, like
                // the database setup commands.
                var databaseDescriptor = serverModel.CreateEnteredSeedSysAdminMasterDatabaseDescriptor();

                // Logins from GetReCreateSqlServerAccounts are recreated and the fixed legacy
                // admin login is dropped; the built-in sysadmin name is kept as the default owner.
                return new SqlServerLoginAdjustmentCommand
                {
                    DefaultDatabaseOwner = "sa",
                    MasterDatabaseDescriptor = databaseDescriptor,
                    ReCreateSqlServerAccounts = GetReCreateSqlServerAccounts(serverModel).ToArray(),
                    DropSqlServerAccounts = GetDropSqlServerAccounts().ToArray()
                };
            }
        }

        [CommandFactoryMethod]
        public StopSidexisServiceSafelyCommand CreateStopSidexisServiceSafelyCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The stop timeout comes from the model in seconds.
                return new StopSidexisServiceSafelyCommand { ServiceName = serverModel.WindowsServiceName, StopTimeOutInSeconds = serverModel.StopSidexisRestServiceTimeOutInSec };
            }
        }

        [CommandFactoryMethod]
        public UninstallServerCertificateCommand CreateUninstallServerCertificateCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Must match the install creator field by field, because removal finds the
                // certificate and bindings by these values.
                return new UninstallServerCertificateCommand
                {
                    CertificateAssembly = "Evvovik.Provisioning.Common.Resources", // Workaround is used here since we need a separate assembly that contains certificates.  The certificates need to be in an assembly that is not impacted by VelnoLin
                    CertificateResource = "Evvovik.Provisioning.Common.Resources.Certificates.SSL.pfx",
                    CertificateThumbPrint = "c58bafd7236a4ed7540f532721be7c0e2921167b",
                    CertificatePassword = "<certificate-password>",
                    CertificateRights = new[]
                    {
                        new CertificateRightsDescriptor(new WindowsAccountDescriptor(serverModel.WindowsServiceUserName), CryptoKeyRights.Synchronize | CryptoKeyRights.GenericAll | CryptoKeyRights.GenericRead),
                    },
                    SslPorts = new[]
                    {
                        serverModel.ServiceUriSslPort,
                        serverModel.AppServiceUriSslPort,
                    },
                };
            }
        }

        [CommandFactoryMethod]
        public UninstallWindowsServiceCommand CreateUninstallWindowsServiceCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Uses the same service name and timeout as the reinstall command.
                return new UninstallWindowsServiceCommand
                {
                    ServiceName = serverModel.WindowsServiceName,
                    ServiceUninstallTimeOutInSec = serverModel.ServiceUninstallTimeOutInSec
                };
            }
        }

        [CommandFactoryMethod]
        public UnregisterLegacyServerStationCommand CreateUnregisterLegacyServerStationCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Connects to the legacy database as the standard user.
                var databaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                    .WithServerHostName(serverModel.SqlServer)
                    .WithServerInstanceName(serverModel.SqlServerInstanceName)
                    .WithServerPort(serverModel.SqlServerInstancePort)
                    .WithDatabaseName(serverModel.LegacyDatabaseName)
                    .WithUseIntegratedSecurity(false)
                    .WithUserName(serverModel.S4DbUserCredentials.UserName)
                    .WithPassword(serverModel.S4DbUserCredentials.Password)
                    .Build();

                // Always unregisters this machine as the master station.
                return new UnregisterLegacyServerStationCommand()
                {
                    DatabaseDescriptor = databaseDescriptor,
                    StationName = Environment.MachineName,
                    IsMasterStation = true
                };
            }
        }

        [CommandFactoryMethod]
        public ReinstallWindowsServiceCommand CreateWindowsServiceCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // The service receives the same root URL as the job data and station registration
                // commands.
                var dataServicesRootUrl = GetDataServicesRootUrl(serverModel);

                // Reinstall runs the service program from the install folder under the service
                // account. The SQL server and instance are passed separately; no port is included.
                return new ReinstallWindowsServiceCommand
                {
                    ServiceName = serverModel.WindowsServiceName,
                    ServiceUninstallTimeOutInSec = serverModel.ServiceUninstallTimeOutInSec,
                    Executable = Path.Combine(serverModel.InstallLocation, "SidexisRestService.exe"),
                    User = serverModel.WindowsServiceUserName,
                    Password = serverModel.WindowsServicePassword,
                    RootUrl = dataServicesRootUrl,
                    SqlServer = serverModel.SqlServer,
                    SqlServerInstanceName = serverModel.SqlServerInstanceName,
                    DisplayName = "Sidexis Service",
                    ServiceRestartDescriptor = serverModel.WindowsServiceRestartDescriptor
                };
            }
        }

        [CommandFactoryMethod]
        public WriteDeploymentShareRegistryValuesCommand CreateWriteDeploymentShareRegistryValueCommand()
        {
            using (_modelAccess.AccessForRead(out ServerProvisioningModel serverModel))
            {
                // Both values are written under fixed SOFTWARE subkeys as the UNC form of the
                // public and secure shares.
                return new WriteDeploymentShareRegistryValuesCommand
                {
                    DeploymentShareRegistryValue = "SOFTWARE\\Evvovik\\SIDEXIS4\\Provisioning\\DeploymentShare",
                    DeploymentShare = serverModel.MediaShare.UncPath.ToString(),
                    DeploymentSecureShareRegistryValue = "SOFTWARE\\Evvovik\\SIDEXIS4\\Provisioning\\DeploymentSecureShare",
                    DeploymentSecureShare = serverModel.SecureMediaShare.UncPath.ToString(),
                };
            }
        }

        [CommandFactoryMethod]
        public XgServerConfigurationMigrationCommand CreateXgServerConfigurationMigrationCommand()
        {
            // The trailing backslash is removed from both install paths, for example C:\XG\
            // becomes C:\XG, so the migration tool gets paths without a final separator.
            using (_modelAccess.AccessForRead(out var serverModel))
            {
                return new XgServerConfigurationMigrationCommand
                {
                    MigrationTool = Path.Combine(serverModel.InstallLocation, "ConfigMigration.exe"),
                    NewSidexisPath = Path.Combine(serverModel.InstallLocation, "XG").TrimEnd('\\'),
                    OldSidexisPath = serverModel.XgInstallLocation.TrimEnd('\\'),
                    XgDatabaseUser = serverModel.S4DbUserCredentials.UserName,
                    XgDatabasePassword = serverModel.S4DbUserCredentials.Password,
                    MasterStation = Environment.MachineName,
                    MasterDataPath = serverModel.XgMasterDataPath
                };
            }
        }

        [CommandFactoryMethod]
        public ServerFolderPermissionCommand CreateServerFolderPermissionCommand()
        {
            using (_modelAccess.AccessForRead(out var serverModel))
            {
                // Directory descriptors do not depend on the model; the inheritance and file
                // descriptors are built relative to the install location.
                return new ServerFolderPermissionCommand
                {
                    FolderCredentialDescriptors = DirectoryCredentialDescriptorProvider.GetDirectoryDescriptors().ToArray(),
                    FolderCredentialInheritanceDescriptors = DirectoryCredentialDescriptorProvider.GetDirectoryInheritanceDescriptors(serverModel.InstallLocation).ToArray(),
                    FileCredentialDescriptors = FileCredentialDescriptorProvider.GetFileDescriptors(serverModel.InstallLocation).ToArray(),
                };
            }
        }

        [CommandFactoryMethod]
        public ServerCleanupCommand CreateServerCleanupCommand()
        {
            using (_modelAccess.AccessForRead(out var serverModel))
            {
                // Cleanup runs with the service account credentials. The descriptor list is built
                // from the install folder and the two share fast paths, in that order of
                // arguments.
                return new ServerCleanupCommand
                (
                    new UserCredentials(serverModel.WindowsServiceUserName, serverModel.WindowsServicePassword),
                    GetServerCleanupDescriptors(serverModel.InstallLocation, serverModel.MediaShareFastPath, serverModel.SecureMediaShareFastPath)
                );
            }
        }

        [CommandFactoryMethod]
        public ServerSaDbLoginAdjustmentCommand CreateServerSaDbLoginAdjustmentCommand()
        {
            using (_modelAccess.AccessForRead(out var serverModel))
            {
                // Candidates are derived from the instance info and credentials info taken from
                // the model. The command receives several possible master connections and the new
                // sysadmin password to set.
                var sqlServerInstanceInfo = serverModel.ToSqlServerInstanceInfo();
                var sqlServerInstanceCredentialsInfo = serverModel.ToSqlServerInstanceCredentialsInfo();

                return new ServerSaDbLoginAdjustmentCommand
                {
                    DatabaseDescriptorCandidates = sqlServerInstanceInfo.CreateSeedSysAdminMasterDatabaseDescriptorCandidates(sqlServerInstanceCredentialsInfo),
                    NewSysAdminPassword = serverModel.SqlServerSeedAdminUserPassword
                };
            }
        }

        /// <summary>
        /// Builds a new list on every call: one delete, then moves into the secure media share.
        /// LorveLorConfiguration.xml is deleted from the secure Configuration\Global folder. Three
        /// logs are moved out of the machine-wide log folder, for example
        /// ...\Evvovik\Log\Sidexis4\MovedMedia.log to &lt;secure&gt;\Log\Sidexis4\MovedMedia.log.
        /// Two eraser stores move from Modules\MediaEraser to &lt;secure&gt;\RawDataEraser, and
        /// sidbdel.log moves from the public share root to &lt;secure&gt;\Log\SidexisXG.
        /// </summary>
        internal ICollection<IServerCleanupDescriptor> GetServerCleanupDescriptors(string s4InstallationFolder, string pubPDataPath, string secPDataFastPath)
        {
            // Order of entries is the order the command receives: first the delete, then the three
            // log moves, the two eraser stores and the public share log.
            var serverCleanupFileDescriptors = new List<IServerCleanupDescriptor>();

            serverCleanupFileDescriptors.Add(
                new ServerCleanupDeleteFileDescriptor(
                    Path.Combine(secPDataFastPath, "Configuration", "Global", "LorveLorConfiguration.xml")));

            // Each name is used for both source and target, so a file keeps its name after the
            // move.
            var logFilesToMove = new[] { "MovedMedia.log", "DataBaseMigration.log", "DeletedData.log" };
            // CommonApplicationData resolves to the machine-wide data folder, for example
            // C:\ProgramData on a default Windows install.
            var legacyLogFilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Log", "Sidexis4");
            foreach (var logFile in logFilesToMove)
            {
                serverCleanupFileDescriptors.Add(
                    new ServerCleanupMoveFileDescriptor(
                        Path.Combine(legacyLogFilesPath, logFile),
                        Path.Combine(secPDataFastPath, "Log", "Sidexis4", logFile)));
            }

            // Both eraser stores are taken from the MediaEraser module folder under the install
            // location.
            var modulesPath = Path.Combine(s4InstallationFolder, "Modules");
            var rawDataEraserPath = Path.Combine(secPDataFastPath, "RawDataEraser");

            var mediaEraserFile = "MediaEraserConfigurationStore.xml";
            serverCleanupFileDescriptors.Add(
                new ServerCleanupMoveFileDescriptor(
                    Path.Combine(modulesPath, "MediaEraser", mediaEraserFile),
                    Path.Combine(rawDataEraserPath, mediaEraserFile)));

            var patientEraserFile = "PatientEraserConfigurationStore.xml";
            serverCleanupFileDescriptors.Add(
                new ServerCleanupMoveFileDescriptor(
                    Path.Combine(modulesPath, "MediaEraser", patientEraserFile),
                    Path.Combine(rawDataEraserPath, patientEraserFile)));

            // The source is the root of the public share path passed in, which callers set to the
            // public share fast path.
            var file = "sidbdel.log";
            serverCleanupFileDescriptors.Add(
                new ServerCleanupMoveFileDescriptor(
                    Path.Combine(pubPDataPath, file),
                    Path.Combine(secPDataFastPath, "Log", "SidexisXG", file)));

            return serverCleanupFileDescriptors;
        }

        /// <summary>
        /// Creates a new descriptor on every call, with StartedAt set to local time at the moment
        /// of the call. All version fields come from TargetVersionDescriptor, and the target is
        /// always this machine as a server.
        /// </summary>
        private static ProvisioningJobDescriptor CreateProvisioningJobDescriptor(ServerProvisioningModel serverModel)
        {
            return new ProvisioningJobDescriptor
            {
                Id = serverModel.ServerJobId,
                PackageId = serverModel.VersionInfo.TargetVersionDescriptor.PackageId,
                Package = serverModel.VersionInfo.TargetVersionDescriptor.Package,
                VersionId = serverModel.VersionInfo.TargetVersionDescriptor.VersionId,
                Version = serverModel.VersionInfo.TargetVersionDescriptor.Version,
                Tenant = serverModel.VersionInfo.TargetVersionDescriptor.Tenant,
                Target = Environment.MachineName,
                TargetType = TargetType.Server,
                JobType = JobType.SetupSidexis,
                StartedAt = DateTime.Now,
                ServiceUriHostName = serverModel.ServiceUriHostName,
                ServiceUriPort = serverModel.ServiceUriPort,
                ServiceUriSslPort = serverModel.ServiceUriSslPort,
                AppServiceUriSslPort = serverModel.AppServiceUriSslPort,
                SecuredDataServicesPort = serverModel.SecuredDataServicesPort,
                HighSecuredAppServicesPort = serverModel.HighSecuredAppServicesPort,
                RabbitMqServicePort = serverModel.RabbitMqServicePort,
                RabbitMqServerName = serverModel.RabbitMqServerName,
                DbServer = serverModel.SqlServer,
                DbSqlServerInstance = serverModel.SqlServerInstanceName,
                DbPort = serverModel.SqlServerInstancePort,
                PdataPath = serverModel.MediaShare.UncPath.ToString(),
                DbBackupTime = serverModel.DbBackupTime,
                DbBackupIntervallHours = serverModel.DbBackupIntervalHours,
                DbBackupRetentionDays = serverModel.DbBackupRetentionDays,
                DbSqlServerAdminUser = null,
                DbSqlServerAdminPassword = null,
                DbSqlServerStandardUser = null,
                DbSqlServerStandardPassword = null,
                DbSqlServerIsIntegratedSecurityAvailable = false,
                DbSqlServerSeedUser = null,
                DbSqlServerSeedPassword = null,
                DbBackupShare = serverModel.DbBackupShare,
                SecurePDataPath = serverModel.SecureMediaShare.UncPath.ToString()
            };
        }
    }
}
