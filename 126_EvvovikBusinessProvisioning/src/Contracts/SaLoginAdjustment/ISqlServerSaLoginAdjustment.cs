/*
 * Holds the candidate database descriptors and the new sysadmin password for an sa login
 * adjustment; both properties are settable.
 */
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment
{
    public interface ISqlServerSaLoginAdjustment
    {
        IReadOnlyCollection<DatabaseDescriptorInfo> DatabaseDescriptorCandidates { get; set; }

        string NewSysAdminPassword { get; set; }
    }
}
