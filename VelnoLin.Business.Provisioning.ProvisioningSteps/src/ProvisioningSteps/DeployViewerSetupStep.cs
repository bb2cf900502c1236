using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Deploys the viewer setup onto the station.
    /// </summary>
    public class DeployViewerSetupStep : ActionStep<DeployViewerSetupRequest>
    {
        protected override IResponse Execute(DeployViewerSetupRequest request)
        {
            // The operation's own messages become the step's success messages.
            DeployViewerSetupOperations.DeployViewerSetup(request, out var infos, CancellationToken.None);
            return StepResponses.Succeeded(infos);
        }
    }
}
