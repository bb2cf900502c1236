using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Unregisters the COM servers of the installed XG product with the unregistration batch file.
    /// </summary>
    public class ComUnregistrationStep : ActionStep<ComUnregistrationRequest>
    {
        protected override IResponse Execute(ComUnregistrationRequest request)
        {
            ComUnregistrationOperations.ExecuteUnregistrationBatch(request, CancellationToken.None);
            return StepResponses.Succeeded(new[] { $"COM unregistration '{request.BatchFile}' done." });
        }
    }
}
