/*
 * Property bag for the firewall adjustment step, exposing its port rule descriptors through
 * IAdjustFirewallRules. The list is not initialized here, so it stays null until set.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepAdjustSqlServerFirewallRulesDescription))]
    public class AdjustSqlServerFirewallRulesCommand : ICommand, IAdjustFirewallRules
    {
        public List<PortRuleDescriptor> PortRuleDescriptors { get; set; }
    }
}
