/*
 * Maps a provisioning application behavior to the execution strategy that drives the wizard,
 * passing the same step controller to whichever of the three strategies is chosen.
 */
using System;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;

namespace Evvovik.Business.Provisioning.ExecutionStrategies
{
    public class ProvisioningExecutionStrategyFactory
    {
        public static IProvisioningExecutionStrategy Create(ProvisioningApplicationBehavior behavior, IWizardStepController wizardStepController)
        {
            switch (behavior)
            {
                case ProvisioningApplicationBehavior.NormalWithUi:
                    return new ManualProvisioningExecutionStrategy(wizardStepController);

                case ProvisioningApplicationBehavior.UnattendedIgnoringErrorsWithUi:
                    return new UnattendedIgnoringErrorsProvisioningExecutionStrategy(wizardStepController);

                case ProvisioningApplicationBehavior.UnattendedWithUi:
                    return new UnattendedProvisioningExecutionStrategy(wizardStepController);

                default:
                    // Any behavior without a case here throws ArgumentOutOfRangeException carrying
                    // the value, including an undefined value cast from an integer. Adding a
                    // behavior therefore needs a new case.
                    throw new ArgumentOutOfRangeException(nameof(behavior), behavior, null);
            }
        }
    }
}
