/*
 * Carries what the XG server configuration migration step needs through
 * IXgServerConfigurationMigration: the migration tool, the old and new Sidexis paths, the XG
 * database user and password, and the master station with its data path. All of them are plain
 * strings with no checks.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using VelnoLin.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepXgServerConfigurationMigrationDescription))]
    public class XgServerConfigurationMigrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IXgServerConfigurationMigration
    {
        public string MigrationTool { get; set; }
        public string NewSidexisPath { get; set; }
        public string OldSidexisPath { get; set; }
        public string XgDatabaseUser { get; set; }
        public string XgDatabasePassword { get; set; }
        public string MasterStation { get; set; }
        public string MasterDataPath { get; set; }
    }
}
