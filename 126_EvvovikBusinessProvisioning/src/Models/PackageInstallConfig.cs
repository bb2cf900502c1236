
/*
 * Pairs an installation type with a package; being a struct, it is copied by value.
 */
namespace Evvovik.Business.Provisioning.Models
{
    public struct PackageInstallConfig
    {
        public InstallationType InstallationType { get; set; }
        public InstallationPackage InstallationPackage { get; set; }
    }
}
