/*
 * Data-only command carrying the port rule descriptors for adjusting the RabbitMQ broker's
 * firewall rules. The list is not initialized, so it stays null until the caller assigns it.
 */
using System.Collections.Generic;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Contracts;

using PortRuleDescriptor = VelnoLin.Infrastructure.Advanced.FirewallManagement.PortRuleDescriptor;

using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning
{
    /// <summary>
    /// Adjusts RabbitMQ message broker firewall rules.
    /// </summary>
    [CommandDescription( typeof(Resources), "ProvisioningStepAdjustRabbitMqFirewallRulesDescription" )]
    public class AdjustRabbitMqFirewallRulesCommand : ICommand, IAdjustFirewallRules
    {
        public List<PortRuleDescriptor> PortRuleDescriptors { get; set; }
    }
}
