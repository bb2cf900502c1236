/*
 * Flags controlling backup share creation and deletion and whether setting the sa password may be
 * needed.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
    public interface ISqlServerProvisioningChainFactoryContext
    {
        bool CreateSqlBackupShare { get; }

        bool DeleteSqlBackupShareAllowed { get; }

        bool SetSaPasswordPossiblyRequired { get; }
    }
}
