/*
 * Inputs for validating the SQL Server instance: candidate master-database descriptors for the
 * seed sysadmin, whether the server and the instance are local, and the instance port.
 */
using System.Collections.Generic;
using Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment;

namespace Evvovik.Business.Provisioning.Contracts.Validation
{
    public interface ISqlServerInstanceValidatorContext
    {
        IEnumerable<DatabaseDescriptorInfo> SeedSysAdminMasterDatabaseDescriptorCandidates { get; }

        bool IsSqlServerLocal { get; }

        bool IsSidexisSqlInstanceInstalledLocally { get; }

        int SqlServerInstancePort { get; }
    }
}
