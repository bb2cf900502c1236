/*
 * Which kind of sysadmin credentials a database descriptor was built from.
 */
namespace Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment
{
    public enum DatabaseDescriptorSource
    {
        EnteredSysAdminCredentials,
        HistoricalSysAdminCredentials,
        IntegratedSecuritySysAdminCredentials
    }
}
