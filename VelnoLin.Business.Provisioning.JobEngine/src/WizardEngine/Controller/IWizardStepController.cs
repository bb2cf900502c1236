using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine.Controller
{
    /// <summary>
    /// Drives a wizard: interactively, unattended, or to a given page.
    /// </summary>
    public interface IWizardStepController
    {
        /// <summary>
        /// Enters the first page; the user moves on from there.
        /// </summary>
        Task<Response> ExecuteManual();

        /// <summary>
        /// Enters the first page, walks forward through all pages and runs the job.
        /// </summary>
        Task<Response> ExecuteUnattended();

        /// <summary>
        /// Moves the wizard to the page with this key and enters it.
        /// </summary>
        Task<Response> ContinueExecutionWithStep(string wizardStepKey);

        /// <summary>
        /// Ends the program with the exit code.
        /// </summary>
        void Terminate(ProcessExitCode exitCode);
    }
}
