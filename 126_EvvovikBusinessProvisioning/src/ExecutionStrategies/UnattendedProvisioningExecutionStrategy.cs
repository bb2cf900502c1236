/*
 * Runs provisioning unattended but calls Terminate only when the run succeeded. On failure the
 * result is returned without terminating, so what happens next is up to the caller, unlike the
 * ignoring-errors strategy.
 */
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;

namespace Evvovik.Business.Provisioning.ExecutionStrategies
{
    public class UnattendedProvisioningExecutionStrategy : IProvisioningExecutionStrategy
    {
        private readonly IWizardStepController _wizardStepController;

        public UnattendedProvisioningExecutionStrategy(IWizardStepController wizardStepController)
        {
            _wizardStepController = wizardStepController;
        }

        public async Task<Response> ExecuteProvisioning()
        {
            var result = await _wizardStepController.ExecuteUnattended();

            if (result.Succeeded)
            {
                // Inside this branch Succeeded is already true, so the exit code passed is always
                // Ok.
                _wizardStepController.Terminate(result.Succeeded ? ProcessExitCode.Ok : ProcessExitCode.GeneralError);
            }

            return result;
        }
    }
}
