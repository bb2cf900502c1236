using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// The input of a check run between two wizard pages: the page's state data to check and the
    /// wizard step the check concerns. A step may answer with a request naming another wizard step,
    /// which tells the wizard where to go instead.
    /// </summary>
    public interface ITransitionRequest
    {
        IStateData StateData { get; }

        WizardStepDescriptor WizardStep { get; }
    }
}
