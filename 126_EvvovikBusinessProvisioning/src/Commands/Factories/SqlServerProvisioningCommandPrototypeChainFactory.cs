/*
 * Maps a SQL Server provisioning mode to an ordered list of command types through
 * CommandPrototypeChainBuilder, using the same dispatch-and-gate pattern as the server factory but
 * with shorter chains. Gated steps read flags from the injected
 * ISqlServerProvisioningChainFactoryContext through EvaluateVerbose, which logs a 'Skipping step'
 * message naming the command whenever a flag is false.
 */
using System;
using System.Collections.Generic;
using Evvovik.Business.Provisioning.Attributes;
using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Model;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common;
using System.Text;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    [RelatesToProvisioningType(ProvisioningType.SqlServer)]
    public class SqlServerProvisioningCommandPrototypeChainFactory : IProvisioningCommandPrototypeChainFactory
    {
        private readonly ISqlServerProvisioningChainFactoryContext _context;
        private readonly ILogger _logger;

        /// <summary>
        /// A null logger or context throws ArgumentNullException; the logger is requested with
        /// LoggerType.Verbose.
        /// </summary>
        public SqlServerProvisioningCommandPrototypeChainFactory([InjectLogger(LoggerType.Verbose)] ILogger logger, ISqlServerProvisioningChainFactoryContext context)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Every call builds a fresh chain, so no result is cached between modes or calls.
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
                // Any other value fails here; an undefined (ProvisioningMode)99 gives 'The SQL
                // Server provisioning mode (99) is not supported.'
                default:
                    throw new NotSupportedException(
                        new StringBuilder()
                            .Append("The SQL Server provisioning mode")
                            .Append(" (")
                            .Append(provisioningMode.ToString())
                            .Append(") ")
                            .Append("is not supported.")
                            .ToString()
                    );
            }
        }

        /// <summary>
        /// The only chain apart from uninstall without SqlServerSaLoginAdjustmentCommand: firewall
        /// rules, then the TCP port, then the gated backup share.
        /// </summary>
        private IEnumerable<Type> CreateForFirstInstallation()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<AdjustSqlServerFirewallRulesCommand>()
                .Emit<SqlServerLocalInstanceTcpPortAdjustmentCommand>()
                .Emit<CreateOrReplaceSqlServerBackupShareCommand>(EvaluateBackupShareRegistration)
                .Build();
        }

        /// <summary>
        /// Emits exactly the same four steps, in the same order, as XG migration.
        /// </summary>
        private IEnumerable<Type> CreateForRepair()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<AdjustSqlServerFirewallRulesCommand>()
                .Emit<SqlServerLocalInstanceTcpPortAdjustmentCommand>()
                .Emit<SqlServerSaLoginAdjustmentCommand>(EvaluateSALoginAdjustment)
                .Emit<CreateOrReplaceSqlServerBackupShareCommand>(EvaluateBackupShareRegistration)
                .Build();
        }

        /// <summary>
        /// Removes firewall rules without a gate and gates backup share deletion on
        /// DeleteSqlBackupShareAllowed.
        /// </summary>
        private IEnumerable<Type> CreateForUninstall()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<RemoveSqlServerFirewallRulesCommand>()
                .Emit<DeleteSqlServerBackupShareCommand>(EvaluateBackupShareDelete)
                .Build();
        }

        /// <summary>
        /// Unlike first installation, repair and XG migration, update has no
        /// SqlServerLocalInstanceTcpPortAdjustmentCommand step.
        /// </summary>
        private IEnumerable<Type> CreateForUpdate()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<AdjustSqlServerFirewallRulesCommand>()
                .Emit<SqlServerSaLoginAdjustmentCommand>(EvaluateSALoginAdjustment)
                .Emit<CreateOrReplaceSqlServerBackupShareCommand>(EvaluateBackupShareRegistration)
                .Build();
        }

        /// <summary>
        /// Same steps as repair, with the SA login and backup share steps gated.
        /// </summary>
        private IEnumerable<Type> CreateForXgMigration()
        {
            return new CommandPrototypeChainBuilder()
                .Emit<AdjustSqlServerFirewallRulesCommand>()
                .Emit<SqlServerLocalInstanceTcpPortAdjustmentCommand>()
                .Emit<SqlServerSaLoginAdjustmentCommand>(EvaluateSALoginAdjustment)
                .Emit<CreateOrReplaceSqlServerBackupShareCommand>(EvaluateBackupShareRegistration)
                .Build();
        }

        /// <summary>
        /// Gate on SetSaPasswordPossiblyRequired; nameof keeps the message in step with the class
        /// name, giving 'Skipping step 'SqlServerSaLoginAdjustmentCommand'.' when false.
        /// </summary>
        private bool EvaluateSALoginAdjustment()
        {
            return EvaluateVerbose(
                () => _context.SetSaPasswordPossiblyRequired,
                $"Skipping step '{nameof(SqlServerSaLoginAdjustmentCommand)}'."
            );
        }

        /// <summary>
        /// Gate on DeleteSqlBackupShareAllowed, used only by the uninstall chain.
        /// </summary>
        private bool EvaluateBackupShareDelete()
        {
            return EvaluateVerbose(
                () => _context.DeleteSqlBackupShareAllowed,
                $"Skipping step '{nameof(DeleteSqlServerBackupShareCommand)}'.");
        }

        /// <summary>
        /// Gate on CreateSqlBackupShare, used by every chain except uninstall.
        /// </summary>
        private bool EvaluateBackupShareRegistration()
        {
            return EvaluateVerbose(
                () => _context.CreateSqlBackupShare,
                $"Skipping step '{nameof(CreateOrReplaceSqlServerBackupShareCommand)}'.");
        }

        /// <summary>
        /// Invokes the predicate once, logs at Info only when it returns false, and returns its
        /// result unchanged.
        /// </summary>
        private bool EvaluateVerbose(Func<bool> predicate, string verboseMessage)
        {
            var shouldBeApplied = predicate();

            if (!shouldBeApplied)
            {
                _logger.Info(verboseMessage);
            }

            return shouldBeApplied;
        }
    }
}
