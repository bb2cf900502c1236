using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// The outcome of leaving a wizard page. When the leave logic has already moved the wizard to
    /// another page (through <see cref="Controller.IWizardStepController.ContinueExecutionWithStep"/>),
    /// IsWizardStepRedirected is true and Response is that move's outcome; the wizard then does
    /// not go on to the requested target. A failed response keeps the wizard on the page.
    /// </summary>
    public class StepRedirectionInfo
    {
        public StepRedirectionInfo(bool isWizardStepRedirected, Response response)
        {
            IsWizardStepRedirected = isWizardStepRedirected;
            Response = response;
        }

        public bool IsWizardStepRedirected { get; }

        public Response Response { get; }
    }
}
