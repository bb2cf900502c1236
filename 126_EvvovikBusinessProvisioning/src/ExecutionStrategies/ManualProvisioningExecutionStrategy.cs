/*
 * Runs provisioning interactively by handing the whole run to the wizard step controller's manual
 * execution. The controller's response is returned unchanged, and no Terminate call or exit code
 * is issued here.
 */
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Services.Core;

namespace Evvovik.Business.Provisioning.ExecutionStrategies
{
    public class ManualProvisioningExecutionStrategy : IProvisioningExecutionStrategy
    {
        private readonly IWizardStepController _wizardStepController;

        public ManualProvisioningExecutionStrategy(
            IWizardStepController wizardStepController)
        {
            _wizardStepController = wizardStepController;
        }

        public async Task<Response> ExecuteProvisioning()
        {
            return await _wizardStepController.ExecuteManual();
        }
    }
}
