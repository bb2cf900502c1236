/*
 * Chooses the RabbitMQ server commands for each provisioning mode. First installation, update, XG
 * migration and repair share one unconditional chain that adjusts the firewall rules before
 * applying the server configuration. Uninstall only removes the firewall rules. No state is
 * involved, so each mode maps to a fixed list.
 */
using System;
using System.Collections.Generic;
using Evvovik.Business.Provisioning.Attributes;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    [RelatesToProvisioningType(ProvisioningType.RabbitMqServer)]
    public class RabbitMqServerProvisioningCommandPrototypeChainFactory : IProvisioningCommandPrototypeChainFactory
    {
        /// <summary>
        /// Returns a new list for each call. Any mode value other than the five handled ones throws
        /// NotSupportedException.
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
                    throw new NotSupportedException($"The RabbitMq Server provisioning mode ({provisioningMode}) " +
                                                    $"is not supported.");
            }
        }


        private static IEnumerable<Type> CreateForFirstInstallation()
        {
            // Firewall rules are adjusted before the server configuration command here, and the
            // update, migration and repair chains are identical to this one.
            return new CommandPrototypeChainBuilder()
                        .Emit<AdjustRabbitMqFirewallRulesCommand>()
                        .Emit<RabbitMqServerConfigurationCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForUpdate()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<AdjustRabbitMqFirewallRulesCommand>()
                        .Emit<RabbitMqServerConfigurationCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForXgMigration()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<AdjustRabbitMqFirewallRulesCommand>()
                        .Emit<RabbitMqServerConfigurationCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForRepair()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<AdjustRabbitMqFirewallRulesCommand>()
                        .Emit<RabbitMqServerConfigurationCommand>()
                    .Build();
        }

        /// <summary>
        /// Uninstall emits only the firewall rule removal, and no command in this chain reverses
        /// the server configuration.
        /// </summary>
        private static IEnumerable<Type> CreateForUninstall()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<RemoveRabbitMqFirewallRulesCommand>()
                    .Build();
        }
    }
}
