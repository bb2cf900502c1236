using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    /// <summary>
    /// Deletes the scheduled database backup task.
    /// </summary>
    public class DeleteSqlServerBackupWindowsTaskStep : ActionStep<DeleteWindowsTaskRequest>
    {
        /// <summary>
        /// The response is built only after the delete returns; if the delete throws, no response
        /// is made here. CancellationToken.None means the delete cannot be cancelled.
        /// </summary>
        protected override IResponse Execute(DeleteWindowsTaskRequest request)
        {
            WindowsTaskOperations.DeleteWindowsTask(request, CancellationToken.None);
            var response = new Response { Succeeded = true };
            response.AppendInfo("Windows task '{0}' deleted.", request.Name);
            return response;
        }
    }
}
