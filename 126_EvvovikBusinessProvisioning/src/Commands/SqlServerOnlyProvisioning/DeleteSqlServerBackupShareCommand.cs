/*
 * Property bag naming the host and the share to delete for the backup-share removal step. Both
 * strings are null until assigned and are not checked here.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Provisioning.Common.Resources.Properties;


namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepDeleteSqlServerBackupShareDescription))]
    public class DeleteSqlServerBackupShareCommand : ICommand, IDeleteSqlServerBackupShare
    {
        public string HostName { get; set; }
        public string ShareName { get; set; }
    }
}
