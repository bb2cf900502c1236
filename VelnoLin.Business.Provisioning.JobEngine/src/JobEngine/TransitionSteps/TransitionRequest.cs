using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// Base of the transition requests: carries the state data and the wizard step.
    /// </summary>
    public abstract class TransitionRequest : ITransitionRequest
    {
        protected TransitionRequest(IStateData stateData, WizardStepDescriptor wizardStep)
        {
            StateData = stateData;
            WizardStep = wizardStep;
        }

        public IStateData StateData { get; set; }

        public WizardStepDescriptor WizardStep { get; set; }
    }
}
