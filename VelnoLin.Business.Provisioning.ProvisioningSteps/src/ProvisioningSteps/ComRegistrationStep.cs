using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Registers the XG COM servers with their registration batch file.
    /// </summary>
    public class ComRegistrationStep : ActionStep<ComRegistrationRequest>
    {
        /// <summary>
        /// Runs without cancellation. A failure is thrown out of Execute, and a response is built
        /// only on success.
        /// </summary>
        protected override IResponse Execute(ComRegistrationRequest request)
        {
            ComRegistrationOperations.ExecuteRegistrationBatch(request, CancellationToken.None);
            return StepResponses.Succeeded(new[] { $"COM registration '{request.BatchFile}' done." });
        }
    }
}
