using System;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine.Execution
{
    /// <summary>
    /// Runs when a page is entered: acquireStateData gives the page's state data from the wizard
    /// state data, sourceStepDescriptor is the page the wizard comes from
    /// (<see cref="WizardStepDescriptor.Initial"/> for the first page).
    /// </summary>
    public delegate Task<Response> EnterWizardStepHandler<TWizardStateData>(
        WizardStepExecutionContext<TWizardStateData> executionContext,
        Func<IStateData> acquireStateData,
        WizardStepDescriptor sourceStepDescriptor);

    /// <summary>
    /// Runs when a page is left towards targetStep.
    /// </summary>
    public delegate Task<StepRedirectionInfo> LeaveWizardStepHandler<TWizardStateData>(
        WizardStepExecutionContext<TWizardStateData> executionContext,
        WizardStepDescriptor targetStep);
}
