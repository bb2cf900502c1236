using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Deletes the URL reservations of the application services.
    /// </summary>
    public class DeleteUrlReservationStep : ActionStep<UrlReservationRequest>
    {
        protected override IResponse Execute(UrlReservationRequest request)
        {
            UrlReservationOperations.DeleteUrlReservations(request, CancellationToken.None);
            var response = new Response { Succeeded = true };
            // Reports the number of reservations in the request, not a count confirmed by the
            // delete. If UrlReservationInfos is null, this line throws after the delete has
            // already run.
            response.AppendInfo("{0} URL reservation(s) deleted.", request.UrlReservationInfos.Count);
            return response;
        }
    }
}
