/*
 * Describes populating a database from a script through IPopulateDatabase: the master and target
 * database descriptors, the instance and database names, the script path, the target version and a
 * list of supported versions. It is PopulateLegacyDatabaseCommand's data plus the version
 * information.
 */
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepPopulateDatabaseDescription))]
    public class PopulateDatabaseCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IPopulateDatabase
    {
        public string Database { get; set; }

        public string FullyQualifiedInstanceName { get; set; }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        public string ScriptFilePath { get; set; }

        /// <summary>
        /// A List rather than a read-only collection, so a holder of the command can change its
        /// contents after assignment.
        /// </summary>
        public List<VersionDescriptor> SupportedVersions { get; set; }

        public DatabaseDescriptor TargetDatabaseDescriptor { get; set; }

        public VersionDescriptor TargetVersion { get; set; }
    }
}
