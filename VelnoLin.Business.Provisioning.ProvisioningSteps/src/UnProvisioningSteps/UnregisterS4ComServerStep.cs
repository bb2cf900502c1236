using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Unregisters the program's COM server when a station is uninstalled; the request names the
    /// unregistration batch file.
    /// </summary>
    public class UnregisterS4ComServerStep : ActionStep<ComRegistrationRequest>
    {
        protected override IResponse Execute(ComRegistrationRequest request)
        {
            ComUnregistrationOperations.ExecuteUnregistrationBatch(request, CancellationToken.None);
            var response = new Response { Succeeded = true };
            response.AppendInfo("COM unregistration '{0}' done.", request.BatchFile);
            return response;
        }
    }
}
