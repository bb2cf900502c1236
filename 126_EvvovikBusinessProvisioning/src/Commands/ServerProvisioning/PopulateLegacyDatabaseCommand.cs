/*
 * Describes populating a legacy database from a script through IPopulateLegacyDatabase, carrying
 * the master and target descriptors, a combined script path and file name, the instance name and
 * the database name. Unlike PopulateDatabaseCommand it has no version fields.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepPopulateLegacyDatabaseDescription))]
    public class PopulateLegacyDatabaseCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IPopulateLegacyDatabase
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        public DatabaseDescriptor TargetDatabaseDescriptor { get; set; }

        public string ScriptFilePathAndName { get; set; }

        public string FullyQualifiedInstanceName { get; set; }

        public string Database { get; set; }
    }
}
