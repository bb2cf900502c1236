/*
 * Lists the names of the firewall rules removed by the S4 server firewall step. That array is the
 * command's only data, and the command implements nothing beyond ICommand.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteS4ServerFirewallDescription))]
    public class RemoveS4ServerFirewallRulesCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
    {
        public string[] FirewallRuleNames { get; set; }
    }
}
