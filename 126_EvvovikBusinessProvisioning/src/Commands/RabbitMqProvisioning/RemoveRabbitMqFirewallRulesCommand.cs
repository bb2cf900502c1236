/*
 * Data-only command naming the RabbitMQ firewall rules to remove; the array is null until
 * assigned.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning
{
    /// <summary>
    /// Removes RabbitMQ message broker firewall rules.
    /// </summary>
    [CommandDescription( typeof(Resources), "ProvisioningStepDeleteRabbitMqFirewallDescription" )]
    public class RemoveRabbitMqFirewallRulesCommand : ICommand
    {
        public string[] FirewallRuleNames { get; set; }
    }
}
