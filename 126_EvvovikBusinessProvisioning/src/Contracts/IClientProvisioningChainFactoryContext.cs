/*
 * Read-only flags describing an existing XG installation and server involvement, used when
 * building the client provisioning chain.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
    public interface IClientProvisioningChainFactoryContext
    {
        bool SidexisXgInstallationWasFound { get; }

        bool IsSidexisServerInstallationInvolved { get; }
    }
}
