using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// Tells the user (the page and its busy indicator) what the wizard is doing, in the user's
    /// language.
    /// </summary>
    public interface IWizardLocalizedInfoProvider
    {
        void NotifyWhenTransitionStepStarting(JobStepDescriptor stepDescriptor, IWizardStepViewModel wizardStepViewModel);

        void NotifyWhenTransitionStepDone(JobStepDescriptor stepDescriptor, IWizardStepViewModel wizardStepViewModel, IResponse<TransitionResponseData> response);

        void NotifyWhenWizardStepEntered(WizardStepDescriptor sourceStepDescriptor, IWizardStepViewModel wizardStepViewModel, IResponse response);
    }
}
