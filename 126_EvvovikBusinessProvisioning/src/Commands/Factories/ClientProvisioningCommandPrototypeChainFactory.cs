/*
 * Chooses the ordered list of command types to run for a client provisioning run in a given
 * provisioning mode. CreateFor dispatches on the mode to one private method per mode. Each of
 * those methods feeds command types into a CommandPrototypeChainBuilder in execution order. Some
 * entries are conditional: their predicates read flags from the injected client chain factory
 * context while the chain is being built. EvaluateVerbose reports each left-out command through
 * the logger at info level. Only types are produced here; no command is created or run.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Attributes;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    [RelatesToProvisioningType(ProvisioningType.Client)]
    public class ClientProvisioningCommandPrototypeChainFactory : IProvisioningCommandPrototypeChainFactory
    {
        /// <summary>
        /// Supplies the two flags the conditional entries test: whether a Sidexis server
        /// installation is involved and whether a Sidexis XG installation was found.
        /// </summary>
        private readonly IClientProvisioningChainFactoryContext _factoryContext;
        private readonly ILogger _logger;

        /// <summary>
        /// Both dependencies are required, so a null logger or context throws ArgumentNullException
        /// at construction rather than failing later inside a predicate.
        /// </summary>
        public ClientProvisioningCommandPrototypeChainFactory([InjectLogger] ILogger logger,
            IClientProvisioningChainFactoryContext clientProvisioningChainFactoryContext)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _factoryContext = clientProvisioningChainFactoryContext ??
                              throw new ArgumentNullException(nameof(clientProvisioningChainFactoryContext));
        }
         
        /// <summary>
        /// Returns a freshly built list on every call, so the conditional entries reflect the
        /// context flags as they are at the moment of the call. Any mode value without a case, such
        /// as one cast from an undefined integer, throws NotSupportedException.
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

                default:
                    throw new NotSupportedException($"The Client Provisioning Mode ({provisioningMode}) " +
                                                    $"is not supported.");
            }
        }

        /// <summary>
        /// First installation runs the full client sequence. Only COM registration is conditional,
        /// and it is dropped when a Sidexis server installation is involved.
        /// </summary>
        private IEnumerable<Type> CreateForFirstInstallation()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<OdbcDataSourceCommand>()
                        .Emit<RegisterLegacyClientStationCommand>()
                        .Emit<AdjustClientConfigurationFilesCommand>()
                        .Emit<ClientFolderPermissionCommand>()
                        .Emit<ClientComRegistrationCommand>(() => EvaluateIsSidexisServerInstallationNotInvolved<ClientComRegistrationCommand>())
                        .Emit<LegacyConfigurationFileCommand>()
                        .Emit<RunWrapAndGoSetupCommand>()
                        .Emit<RunDicomRmSetupCommand>()
                        .Emit<DeployViewerSetupCommand>()
                        .Emit<PersistClientJobDataCommand>()
                     .Build();
        }

        /// <summary>
        /// Update starts with configuration file adjustment and a legacy folder restore, and it
        /// leaves out the ODBC data source and station registration. Unlike first installation,
        /// folder permissions are also skipped when a Sidexis server installation is involved.
        /// </summary>
        private IEnumerable<Type> CreateForUpdate()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<AdjustClientConfigurationFilesCommand>()
                        .Emit<RestoreLegacyFolderCommand>()
                        .Emit<LegacyConfigurationFileCommand>()
                        .Emit<ClientFolderPermissionCommand>(() => EvaluateIsSidexisServerInstallationNotInvolved<ClientFolderPermissionCommand>())
                        .Emit<ClientComRegistrationCommand>(() => EvaluateIsSidexisServerInstallationNotInvolved<ClientComRegistrationCommand>())
                        .Emit<RunWrapAndGoSetupCommand>()
                        .Emit<RunDicomRmSetupCommand>()
                        .Emit<DeployViewerSetupCommand>()
                        .Emit<PersistClientJobDataCommand>()
                     .Build();
        }

        /// <summary>
        /// Repair matches first installation except that the DICOM RM setup command is not part of
        /// the chain.
        /// </summary>
        private IEnumerable<Type> CreateForRepair()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<OdbcDataSourceCommand>()
                        .Emit<RegisterLegacyClientStationCommand>()
                        .Emit<AdjustClientConfigurationFilesCommand>()
                        .Emit<ClientFolderPermissionCommand>()
                        .Emit<ClientComRegistrationCommand>(() => EvaluateIsSidexisServerInstallationNotInvolved<ClientComRegistrationCommand>())
                        .Emit<LegacyConfigurationFileCommand>()
                        .Emit<RunWrapAndGoSetupCommand>()
                        .Emit<DeployViewerSetupCommand>()
                        .Emit<PersistClientJobDataCommand>()
                    .Build();
        }

        /// <summary>
        /// Uninstall lists the removal commands in this order. COM unregistration is emitted only
        /// when no Sidexis server installation is involved.
        /// </summary>
        private IEnumerable<Type> CreateForUninstall()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<DeleteClientJobDataCommand>()
                        .Emit<UnregisterLegacyClientStationCommand>()
                        .Emit<DeleteOdbcDataSourceCommand>()
                        .Emit<ClientComUnregistrationCommand>(() =>
                            EvaluateIsSidexisServerInstallationNotInvolved<ClientComUnregistrationCommand>())
                    .Build();
        }

        /// <summary>
        /// With no server installation involved and XG found, all twelve commands are emitted. With
        /// XG not found, the XG COM unregistration, configuration migration and virtualization
        /// commands are dropped and nine remain. With a server installation involved and XG found,
        /// XG COM unregistration and COM registration are dropped and ten remain.
        /// </summary>
        private IEnumerable<Type> CreateForXgMigration()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<OdbcDataSourceCommand>()
                        .Emit<RegisterLegacyClientStationCommand>()
                        .Emit<AdjustClientConfigurationFilesCommand>()
                        .Emit<ClientFolderPermissionCommand>()
                        .Emit<SidexisXgComClientUnregistrationCommand>(EvaluateSidexisXgComUnregistrationNeeded<SidexisXgComClientUnregistrationCommand>)
                        .Emit<ClientComRegistrationCommand>(() => EvaluateIsSidexisServerInstallationNotInvolved<ClientComRegistrationCommand>())
                        .Emit<XgClientConfigurationMigrationCommand>(EvaluateSidexisXgInstallationFound<XgClientConfigurationMigrationCommand>)
                        .Emit<XgClientVirtualizationCommand>(EvaluateSidexisXgInstallationFound<XgClientVirtualizationCommand>)
                        .Emit<RunWrapAndGoSetupCommand>()
                        .Emit<RunDicomRmSetupCommand>()
                        .Emit<DeployViewerSetupCommand>()
                        .Emit<PersistClientJobDataCommand>()
                    .Build();
        }

        /// <summary>
        /// This is true only when no server installation is involved and XG was found. A single log
        /// message covers both reasons for skipping, so the log does not say which condition
        /// failed.
        /// </summary>
        private bool EvaluateSidexisXgComUnregistrationNeeded<TCommand>() where TCommand : ICommand =>
            EvaluateVerbose(() => !_factoryContext.IsSidexisServerInstallationInvolved && _factoryContext.SidexisXgInstallationWasFound, $"Sidexis server installation involved or Sidexis XG was not found, skipping command '{typeof(TCommand).Name}'.");

        private bool EvaluateIsSidexisServerInstallationNotInvolved<TCommand>() where TCommand : ICommand =>
            EvaluateVerbose(() => !_factoryContext.IsSidexisServerInstallationInvolved, 
                $"Sidexis server installation involved, skipping command '{typeof(TCommand).Name}'.");

        private bool EvaluateSidexisXgInstallationFound<TCommand>() where TCommand : ICommand =>
            EvaluateVerbose(() => _factoryContext.SidexisXgInstallationWasFound,
                $"Sidexis XG installation was not found, skipping command '{typeof(TCommand).Name}'.");

        /// <summary>
        /// Runs the predicate once and logs the message only when it returns false. Every skipped
        /// conditional command therefore leaves one info entry, while included commands log
        /// nothing.
        /// </summary>
        private bool EvaluateVerbose(Func<bool> predicate, string verboseMessage)
        {
            var inclusionResult = predicate();
            
            if(!inclusionResult)
            {
                _logger.Info(verboseMessage);
            }

            return inclusionResult;
        }
    }
}
