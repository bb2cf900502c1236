/*
 * Names the Windows task that the database maintenance step removes, exposing only that name
 * through IDeleteWindowsTask.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDbMaintenanceDescription))]
    public class DeleteDbMaintenanceWindowsTaskCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, VelnoLin.Business.Provisioning.Contracts.IDeleteWindowsTask
    {
        public System.String Name { get; set; }
    }
}
