using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Stops and removes the program's Windows service.
    /// </summary>
    public class WindowsServiceUninstallStep : ActionStep<UninstallWindowsServiceRequest>
    {
        /// <summary>
        /// Succeeded is set only after the uninstall returns; if it throws, the exception
        /// propagates and no response is built. The operation cannot be cancelled.
        /// </summary>
        protected override IResponse Execute(UninstallWindowsServiceRequest request)
        {
            WindowsServiceOperations.UninstallWindowsService(request, CancellationToken.None);
            var response = new Response { Succeeded = true };
            response.AppendInfo("Windows service '{0}' removed.", request.ServiceName);
            return response;
        }
    }
}
