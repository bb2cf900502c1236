/*
 * Property bag for the database backup step: a master database descriptor, source and target
 * transfer locations, the source database, and the name to give the backup. All of them stay unset
 * until assigned.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.StepDatabaseBackupDescription))]
    public class DatabaseBackupCommand : ICommand, IDatabaseBackup
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }
        public TransferLocationDescriptor SourceLocation { get; set; }
        public TransferLocationDescriptor TargetLocation { get; set; }
        public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }
        public string BackupDatabaseName { get; set; }
    }
}
