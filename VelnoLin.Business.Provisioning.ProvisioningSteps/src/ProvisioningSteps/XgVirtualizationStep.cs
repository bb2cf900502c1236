using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Puts the SidexisProxy into the XG install locations.
    /// </summary>
    public class XgVirtualizationStep : ActionStep<XgVirtualizationRequest>
    {
        protected override IResponse Execute(XgVirtualizationRequest request)
        {
            XgVirtualizationOperations.Execute(request, CancellationToken.None);
            // Null folders are reported as 0.
            return StepResponses.Succeeded(new[] { $"SidexisProxy copied into {request.DestinationFolders?.Count ?? 0} folder(s)." });
        }
    }
}
