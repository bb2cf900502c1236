/*
 * Describes creating the Sidexis 4 database through ISetupDatabase: the master database
 * descriptor, the new database's name and owner login, the user adjustment descriptors to apply
 * and the users to drop.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepCreateS4DatabaseDescription))]
    public class SetupSidexis4DatabaseCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ISetupDatabase
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        public string DatabaseName { get; set; }

        public string DatabaseOwnerLoginName { get; set; }

        public IReadOnlyCollection<SetupDatabaseUserDescriptor> DatabaseUserAdjustmentDescriptors { get; set; }

        /// <summary>
        /// This holds plain strings rather than descriptor objects, unlike the adjustment list
        /// above.
        /// </summary>
        public IReadOnlyCollection<string> UserDropDescriptors { get; set; }
    }
}
