using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Restarts the program's Windows service so that it reads the new configuration.
    /// </summary>
    public class RestartWindowsServiceStep : ActionStep<RestartWindowsServiceRequest>
    {
        protected override IResponse Execute(RestartWindowsServiceRequest request)
        {
            // Runs without cancellation. A failed restart is thrown out of Execute, so the success
            // message is built only after it.
            WindowsServiceRuntimeOperations.RestartWindowsService(request, CancellationToken.None);
            return StepResponses.Succeeded(new[] { $"Windows service '{request.ServiceName}' restarted." });
        }
    }
}
