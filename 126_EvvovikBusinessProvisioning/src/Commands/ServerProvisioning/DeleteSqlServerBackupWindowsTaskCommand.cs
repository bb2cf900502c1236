/*
 * Names the Windows task that the SQL Server backup step removes. It has the same one-property
 * IDeleteWindowsTask shape as DeleteDbMaintenanceWindowsTaskCommand and differs only in its
 * description resource.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteSqlServerBackupDescription))]
    public class DeleteSqlServerBackupWindowsTaskCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IDeleteWindowsTask
    {
        public string Name { get; set; }
    }
}
