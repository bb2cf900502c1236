using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Creates the scheduled task that backs up the database.
    /// </summary>
    public class CreateSqlServerBackupWindowsTaskStep : ActionStep<CreateWindowsTaskRequest>
    {
        /// <summary>
        /// Runs without cancellation. A failure from the task operation is thrown out of Execute,
        /// so the success response is built only after creation.
        /// </summary>
        protected override IResponse Execute(CreateWindowsTaskRequest request)
        {
            WindowsTaskOperations.CreateWindowsTask(request, CancellationToken.None);
            return StepResponses.Succeeded(new[] { $"Windows task '{request.Name}' created." });
        }
    }
}
