using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// (Re)creates the URL reservations of the application services.
    /// </summary>
    public class UrlReservationStep : ActionStep<UrlReservationRequest>
    {
        protected override IResponse Execute(UrlReservationRequest request)
        {
            UrlReservationOperations.RecreateUrlReservations(request, CancellationToken.None);
            // The count comes from the request, not from reservations found afterwards.
            return StepResponses.Succeeded(new[] { $"{request.UrlReservationInfos.Count} URL reservation(s) created." });
        }
    }
}
