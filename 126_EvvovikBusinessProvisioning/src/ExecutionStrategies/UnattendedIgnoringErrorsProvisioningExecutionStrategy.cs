/*
 * Runs provisioning unattended, then calls Terminate on the controller whether or not the run
 * succeeded. Failures end through Terminate just like successes do.
 */
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;

namespace Evvovik.Business.Provisioning.ExecutionStrategies
{
    public class UnattendedIgnoringErrorsProvisioningExecutionStrategy : IProvisioningExecutionStrategy
    {
        private readonly IWizardStepController _wizardStepController;

        public UnattendedIgnoringErrorsProvisioningExecutionStrategy(IWizardStepController wizardStepController)
        {
            _wizardStepController = wizardStepController;
        }

        public async Task<Response> ExecuteProvisioning()
        {
            var result = await _wizardStepController.ExecuteUnattended();

            // The exit code follows the result: success maps to Ok and any failure to
            // GeneralError. The result is returned only after Terminate returns.
            _wizardStepController.Terminate(result.Succeeded ? ProcessExitCode.Ok : ProcessExitCode.GeneralError);

            return result;
        }
    }
}
