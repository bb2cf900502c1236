/*
 * Carries a read-only set of candidate database descriptors and the new sysadmin password for the
 * login adjustment step. Both values are null until assigned.
 */
using System.Collections.Generic;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepSqlServerLoginAdjustmentDescription))]
    public class SqlServerSaLoginAdjustmentCommand : ICommand, ISqlServerSaLoginAdjustment
    {
        public IReadOnlyCollection<DatabaseDescriptorInfo> DatabaseDescriptorCandidates { get; set; }
        public string NewSysAdminPassword { get; set; }
    }
}
