using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Sets the rights on the install folders. Folders or files that cannot be handled are
    /// reported as warnings; they do not fail the step.
    /// </summary>
    public class FolderPermissionStep : ActionStep<FileAndFolderPermissionRequest>
    {
        protected override IResponse Execute(FileAndFolderPermissionRequest request)
        {
            FileAndFolderPermissionOperations.CheckSetFileAndFolderPermission(request, out var warnings, out var errors, CancellationToken.None);
            var response = new Response { Succeeded = true };
            foreach (var message in errors)
            {
                response.AppendWarning("{0}", message);
            }

            foreach (var message in warnings)
            {
                response.AppendWarning("{0}", message);
            }

            return response;
        }
    }
}
