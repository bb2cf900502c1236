using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Removes the firewall rules the server installation added (by their names); rules that do
    /// not exist are reported as warnings.
    /// </summary>
    public class RemoveFirewallRulesStep : ActionStep<AdjustFirewallRulesRequest>
    {
        protected override IResponse Execute(AdjustFirewallRulesRequest request)
        {
            FirewallRulesOperations.RemoveFirewallRules(request.PortRuleDescriptors.Select(rule => rule.Name), out var removed, out var inexistent, CancellationToken.None);
            var response = new Response { Succeeded = true };
            foreach (var name in removed)
            {
                response.AppendInfo("Firewall rule '{0}' removed.", name);
            }

            foreach (var name in inexistent)
            {
                response.AppendWarning("Firewall rule '{0}' does not exist.", name);
            }

            return response;
        }
    }
}
