using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Opens the firewall for the ports of the services, the database and the notifications.
    /// </summary>
    public class FirewallRulesStep : ActionStep<AdjustFirewallRulesRequest>
    {
        protected override IResponse Execute(AdjustFirewallRulesRequest request)
        {
            // Warnings do not fail the step.
            FirewallRulesOperations.AdjustFirewallRules(request, out var infos, out var warnings, CancellationToken.None);
            var response = StepResponses.Succeeded(infos);
            foreach (var warning in warnings)
            {
                // Passed as an argument, not as the format, so braces in the warning text are kept
                // as written.
                response.AppendWarning("{0}", warning);
            }

            return response;
        }
    }
}
