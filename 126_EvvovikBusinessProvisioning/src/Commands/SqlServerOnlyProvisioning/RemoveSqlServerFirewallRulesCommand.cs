/*
 * Lists the firewall rule names to remove. It implements no contract beyond ICommand, and the
 * array starts as null.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteSqlServerFirewallDescription))]
    public class RemoveSqlServerFirewallRulesCommand : ICommand
    {
        public string[] FirewallRuleNames { get; set; }
    }
}
