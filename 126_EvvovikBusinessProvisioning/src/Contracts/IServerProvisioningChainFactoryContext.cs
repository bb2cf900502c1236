/*
 * Read-only switches for optional server provisioning steps, such as preview images, demo data,
 * license key, duplicate patients, remote media share and admin password.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
    public interface IServerProvisioningChainFactoryContext
    {
        bool GeneratePreviewImages { get; }

        bool ImportDemoData { get; }

        bool RegisterS4LicenseKey { get; }

        bool SidexisXgInstallationWasFound { get; }

        bool AdjustDuplicatePatients { get; }

        bool PopulateRemoteMediaShare { get; }

        bool SetS4AdminPassword { get; }
    }
}
