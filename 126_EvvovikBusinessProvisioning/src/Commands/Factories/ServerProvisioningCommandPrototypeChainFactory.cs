/*
 * Turns a server provisioning mode into an ordered list of command types by feeding a fresh
 * CommandPrototypeChainBuilder one Emit call per step and returning its Build result. CreateFor
 * dispatches on the mode to one private chain method, and some steps are emitted together with a
 * Func<bool> gate that reads a flag from the injected IServerProvisioningChainFactoryContext when
 * it is invoked. Most gates go through EvaluateVerbose, which logs an Info message whenever the
 * flag is false and returns the flag unchanged. No state is kept between calls other than the two
 * injected dependencies.
 */
using Evvovik.Business.Provisioning.Attributes;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Commands.S4Migration;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Model;
using System;
using System.Collections.Generic;
using Evvovik.Installation.Common.Attributes;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Installation.Common;
using System.Text;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    [RelatesToProvisioningType(ProvisioningType.Server)]
    public class ServerProvisioningCommandPrototypeChainFactory : IProvisioningCommandPrototypeChainFactory
    {
        private readonly IServerProvisioningChainFactoryContext _factoryContext;
        private readonly ILogger _logger;

        /// <summary>
        /// Both dependencies are required: a null for either throws ArgumentNullException at
        /// construction, so the gate methods can use them without further checks.
        /// </summary>
        public ServerProvisioningCommandPrototypeChainFactory([InjectLogger(LoggerType.Debug)] ILogger logger, IServerProvisioningChainFactoryContext serverProvisioningChainFactoryContext)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _factoryContext = serverProvisioningChainFactoryContext ?? throw new ArgumentNullException(nameof(serverProvisioningChainFactoryContext));
        }

        /// <summary>
        /// Each call builds a new chain, so the flags read by gates reflect what the context holds
        /// at the time each gate is invoked, not when the factory was created.
        /// </summary>
        public IEnumerable<Type> CreateFor(ProvisioningMode provisioningMode)
        {
            switch (provisioningMode)
            {
                case ProvisioningMode.FirstInstallation:
                    return CreateForFirstInstallation();
                case ProvisioningMode.Update:
                    return CreateForUpdate();
                case ProvisioningMode.XgMigration:
                    return CreateForXgMigration();
                case ProvisioningMode.Repair:
                    return CreateForRepair();
                case ProvisioningMode.Uninstall:
                    return CreateForUninstall();
                // Any other value ends here; for an undefined (ProvisioningMode)99, Enum.ToString
                // yields the number and the message reads 'The server provisioning mode (99) is
                // not supported.'
                default:
                    throw new NotSupportedException(
                        new StringBuilder()
                            .Append("The server provisioning mode")
                            .Append(" (")
                            .Append(provisioningMode.ToString())
                            .Append(") ")
                            .Append("is not supported.")
                            .ToString()
                    );
            }
        }

        /// <summary>
        /// Reads no context flag and uses no logger, so it is static; all eleven steps are emitted
        /// without a gate, starting with DeleteServerJobDataCommand and ending with the three
        /// Windows task deletions.
        /// </summary>
        private static IEnumerable<Type> CreateForUninstall()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<DeleteServerJobDataCommand>()
                .Emit<StopSidexisServiceSafelyCommand>()
                .Emit<ServerComUnregistrationCommand>()
                .Emit<RemoveS4ServerFirewallRulesCommand>()
                .Emit<DeleteServerUrlReservationCommand>()
                .Emit<UnregisterLegacyServerStationCommand>()
                .Emit<UninstallServerCertificateCommand>()
                .Emit<UninstallWindowsServiceCommand>()
                .Emit<DeleteSqlServerBackupWindowsTaskCommand>()
                .Emit<DeleteDbMaintenanceWindowsTaskCommand>()
                .Emit<DeleteDbCleanupWindowsTaskCommand>()
                .Build();
        }

        /// <summary>
        /// Shares its first eight steps with first installation. It omits
        /// PopulateLegacyDatabaseCommand, RegisterLegacyServerStationCommand,
        /// WriteDeploymentShareRegistryValuesCommand and ImportDemoDataCommand, and it adds
        /// ServerFolderPermissionCommand and ServerCleanupCommand before the service reinstall. It
        /// also emits S4AdminUserConfigurationCommand without a gate and places
        /// PersistServerJobDataCommand before the gated SaveLicenseKeyCommand.
        /// </summary>
        private IEnumerable<Type> CreateForUpdate()
        {
            // Three steps are gated here: remote media share population, duplicate-patient
            // adjustment and license key saving; each gate logs through EvaluateVerbose when its
            // flag is false.
            return new CommandPrototypeChainBuilder()
                .Emit<PopulateRemoteMediaShareCommand>(EvaluatePopulateRemoteMediaShare)
                .Emit<StopSidexisServiceSafelyCommand>()
                .Emit<ServerSaDbLoginAdjustmentCommand>()
                .Emit<SqlServerLoginAdjustmentCommand>()
                .Emit<SetupSidexis4DatabaseCommand>()
                .Emit<SetupLegacyDatabaseCommand>()
                .Emit<AdjustDuplicatePatientsCommand>(EvaluateDuplicatePatientsAdjustment)
                .Emit<PopulateDatabaseCommand>()
                .Emit<PersistIntermediateServerJobDataCommand>()
                .Emit<S4AdminUserConfigurationCommand>()
                .Emit<AdjustServerConfigurationFilesCommand>()
                .Emit<RecreateServerUrlReservationsCommand>()
                .Emit<InstallCertificateCommand>()
                .Emit<AdjustS4ServerFirewallRulesCommand>()
                .Emit<ServerComRegistrationCommand>()
                .Emit<ServerFolderPermissionCommand>()
                .Emit<ServerCleanupCommand>()
                .Emit<ReinstallWindowsServiceCommand>()
                .Emit<CreateSqlServerBackupWindowsTaskCommand>()
                .Emit<CreateDbMaintenanceWindowsTaskCommand>()
                .Emit<CreateDbCleanupWindowsTaskCommand>()
                .Emit<PersistServerJobDataCommand>()
                .Emit<SaveLicenseKeyCommand>(EvaluateLicenseKey)
                .Build();
        }

        /// <summary>
        /// The only chain that gates S4AdminUserConfigurationCommand on SetS4AdminPassword, and the
        /// only one that emits ImportDemoDataCommand; that step's gate reads ImportDemoData
        /// directly and so logs nothing when false. PersistServerJobDataCommand comes last.
        /// </summary>
        private IEnumerable<Type> CreateForFirstInstallation()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<PopulateRemoteMediaShareCommand>(EvaluatePopulateRemoteMediaShare)
                .Emit<StopSidexisServiceSafelyCommand>()
                .Emit<ServerSaDbLoginAdjustmentCommand>()
                .Emit<SqlServerLoginAdjustmentCommand>()
                .Emit<SetupSidexis4DatabaseCommand>()
                .Emit<SetupLegacyDatabaseCommand>()
                .Emit<AdjustDuplicatePatientsCommand>(EvaluateDuplicatePatientsAdjustment)
                .Emit<PopulateDatabaseCommand>()
                .Emit<PopulateLegacyDatabaseCommand>()
                .Emit<PersistIntermediateServerJobDataCommand>()
                .Emit<S4AdminUserConfigurationCommand>(EvaluateSetS4AdminPassword)
                .Emit<AdjustServerConfigurationFilesCommand>()
                .Emit<RecreateServerUrlReservationsCommand>()
                .Emit<InstallCertificateCommand>()
                .Emit<AdjustS4ServerFirewallRulesCommand>()
                .Emit<ServerComRegistrationCommand>()
                .Emit<ReinstallWindowsServiceCommand>()
                .Emit<RegisterLegacyServerStationCommand>()
                .Emit<CreateSqlServerBackupWindowsTaskCommand>()
                .Emit<CreateDbMaintenanceWindowsTaskCommand>()
                .Emit<CreateDbCleanupWindowsTaskCommand>()
                .Emit<WriteDeploymentShareRegistryValuesCommand>()
                .Emit<SaveLicenseKeyCommand>(EvaluateLicenseKey)
                .Emit<ImportDemoDataCommand>(() => _factoryContext.ImportDemoData)
                .Emit<PersistServerJobDataCommand>()
                .Build();
        }

        /// <summary>
        /// Mirrors first installation up to PersistIntermediateServerJobDataCommand, then drops the
        /// admin user step, moves the gated SaveLicenseKeyCommand ahead of the Windows task
        /// creation and omits ImportDemoDataCommand. It ends with ServerFolderPermissionCommand,
        /// after the job data is persisted.
        /// </summary>
        private IEnumerable<Type> CreateForRepair()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<PopulateRemoteMediaShareCommand>(EvaluatePopulateRemoteMediaShare)
                .Emit<StopSidexisServiceSafelyCommand>()
                .Emit<ServerSaDbLoginAdjustmentCommand>()
                .Emit<SqlServerLoginAdjustmentCommand>()
                .Emit<SetupSidexis4DatabaseCommand>()
                .Emit<SetupLegacyDatabaseCommand>()
                .Emit<AdjustDuplicatePatientsCommand>(EvaluateDuplicatePatientsAdjustment)
                .Emit<PopulateDatabaseCommand>()
                .Emit<PopulateLegacyDatabaseCommand>()
                .Emit<PersistIntermediateServerJobDataCommand>()
                .Emit<AdjustServerConfigurationFilesCommand>()
                .Emit<RecreateServerUrlReservationsCommand>()
                .Emit<InstallCertificateCommand>()
                .Emit<AdjustS4ServerFirewallRulesCommand>()
                .Emit<ServerComRegistrationCommand>()
                .Emit<ReinstallWindowsServiceCommand>()
                .Emit<RegisterLegacyServerStationCommand>()
                .Emit<SaveLicenseKeyCommand>(EvaluateLicenseKey)
                .Emit<CreateSqlServerBackupWindowsTaskCommand>()
                .Emit<CreateDbMaintenanceWindowsTaskCommand>()
                .Emit<CreateDbCleanupWindowsTaskCommand>()
                .Emit<WriteDeploymentShareRegistryValuesCommand>()
                .Emit<PersistServerJobDataCommand>()
                .Emit<ServerFolderPermissionCommand>()
                .Build();
        }

        /// <summary>
        /// Inserts LegacyDatabaseRestoreCommand before SetupLegacyDatabaseCommand, has no
        /// duplicate-patient or legacy population step, and adds ServerCleanupCommand. After
        /// PersistServerJobDataCommand it runs the migration tail, which ends with
        /// S4AdminUserConfigurationCommand emitted without a gate.
        /// </summary>
        private IEnumerable<Type> CreateForXgMigration()
        {
            // Three XG steps share one gate on SidexisXgInstallationWasFound, each through its own
            // generic instantiation so that the log names the skipped type;
            // GeneratePreviewsCommand reads GeneratePreviewImages directly and logs nothing when
            // false.
            return new CommandPrototypeChainBuilder()
                .Emit<PopulateRemoteMediaShareCommand>(EvaluatePopulateRemoteMediaShare)
                .Emit<StopSidexisServiceSafelyCommand>()
                .Emit<ServerSaDbLoginAdjustmentCommand>()
                .Emit<SqlServerLoginAdjustmentCommand>()
                .Emit<SetupSidexis4DatabaseCommand>()
                .Emit<LegacyDatabaseRestoreCommand>()
                .Emit<SetupLegacyDatabaseCommand>()
                .Emit<PopulateDatabaseCommand>()
                .Emit<PersistIntermediateServerJobDataCommand>()
                .Emit<AdjustServerConfigurationFilesCommand>()
                .Emit<RecreateServerUrlReservationsCommand>()
                .Emit<InstallCertificateCommand>()
                .Emit<AdjustS4ServerFirewallRulesCommand>()
                .Emit<SidexisXgComServerUnregistrationCommand>(() => EvaluateSidexisXgInstallationFound<SidexisXgComServerUnregistrationCommand>())
                .Emit<ServerComRegistrationCommand>()
                .Emit<ServerCleanupCommand>()
                .Emit<ReinstallWindowsServiceCommand>()
                .Emit<RegisterLegacyServerStationCommand>()
                .Emit<CreateSqlServerBackupWindowsTaskCommand>()
                .Emit<CreateDbMaintenanceWindowsTaskCommand>()
                .Emit<CreateDbCleanupWindowsTaskCommand>()
                .Emit<WriteDeploymentShareRegistryValuesCommand>()
                .Emit<SaveLicenseKeyCommand>(EvaluateLicenseKey)
                .Emit<PersistServerJobDataCommand>()
                .Emit<XgServerConfigurationMigrationCommand>(() => EvaluateSidexisXgInstallationFound<XgServerConfigurationMigrationCommand>())
                .Emit<XgServerVirtualizationCommand>(() => EvaluateSidexisXgInstallationFound<XgServerVirtualizationCommand>())
                .Emit<PersistMigrationStatusStartedCommand>()
                .Emit<DbMigrationCommand>()
                .Emit<PersistMigrationStatusCommand>()
                .Emit<GeneratePreviewsCommand>(() => _factoryContext.GeneratePreviewImages)
                .Emit<S4AdminUserConfigurationCommand>()
                .Build();
        }

        /// <summary>
        /// Gate for S4AdminUserConfigurationCommand, used only in the first-installation chain; it
        /// returns true when the context's SetS4AdminPassword flag is set.
        /// </summary>
        private bool EvaluateSetS4AdminPassword()
        {
            return EvaluateVerbose(
                () => _factoryContext.SetS4AdminPassword,
                "No Sidexis4Admin password provided, skipping command 'S4AdminUserConfigurationCommand'."
            );
        }

        /// <summary>
        /// Gate for AdjustDuplicatePatientsCommand in the first-installation, update and repair
        /// chains, reading AdjustDuplicatePatients.
        /// </summary>
        private bool EvaluateDuplicatePatientsAdjustment()
        {
            return EvaluateVerbose(
                () => _factoryContext.AdjustDuplicatePatients,
                "No duplicate patient adjustment required, skipping command 'AdjustDuplicatePatientsCommand'."
            );
        }

        /// <summary>
        /// TCommand serves only to put the command's type name into the log text, and the ICommand
        /// constraint limits it to command types. For XgServerVirtualizationCommand with the flag
        /// false, the logged message is 'Sidexis XG installation was not found, skipping command
        /// 'XgServerVirtualizationCommand'.'
        /// </summary>
        private bool EvaluateSidexisXgInstallationFound<TCommand>()
            where TCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
        {
            return EvaluateVerbose(
                () => _factoryContext.SidexisXgInstallationWasFound,
                $"Sidexis XG installation was not found, skipping command '{typeof(TCommand).Name}'."
            );
        }

        /// <summary>
        /// Gate for SaveLicenseKeyCommand, which appears in every chain except uninstall; it reads
        /// RegisterS4LicenseKey.
        /// </summary>
        private bool EvaluateLicenseKey()
        {
            return EvaluateVerbose(
                () => _factoryContext.RegisterS4LicenseKey,
                "No registration number was given, skip command 'SaveLicenseKeyCommand'."
            );
        }

        /// <summary>
        /// Gate for PopulateRemoteMediaShareCommand, the first step of every chain except
        /// uninstall.
        /// </summary>
        private bool EvaluatePopulateRemoteMediaShare()
        {
            return EvaluateVerbose(
                () => _factoryContext.PopulateRemoteMediaShare,
                "Populate media share by server provisioning is not needed, skipping command 'PopulateRemoteMediaShareCommand"
            );
        }

        /// <summary>
        /// Shared by every Evaluate method. It invokes the predicate exactly once, so the context
        /// property is read once per gate call, logs the message at Info only on false, and returns
        /// the predicate result unchanged; a true result logs nothing.
        /// </summary>
        private bool EvaluateVerbose(Func<bool> shouldBeAppliedPredicate, string verboseMessage)
        {
            var shouldBeApplied = shouldBeAppliedPredicate();

            if (!shouldBeApplied)
            {
                // Written with Info on the logger that the constructor requested with
                // LoggerType.Debug.
                _logger.Info(verboseMessage);
            }

            return shouldBeApplied;
        }
    }
}
