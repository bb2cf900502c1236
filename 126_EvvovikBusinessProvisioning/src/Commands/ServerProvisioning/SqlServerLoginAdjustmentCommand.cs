/*
 * Describes SQL Server login changes through ISqlServerLoginAdjustment: a default database owner,
 * the master database descriptor, accounts to recreate given as full SqlServerAccount objects, and
 * accounts to drop given only by name.
 */
using System.Collections.Generic;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepSqlServerLoginAdjustmentDescription))]
    public class SqlServerLoginAdjustmentCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ISqlServerLoginAdjustment
    {
        public string DefaultDatabaseOwner { get; set; }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        public ICollection<SqlServerAccount> ReCreateSqlServerAccounts { get; set; }

        public ICollection<string> DropSqlServerAccounts { get; set; }
    }
}
