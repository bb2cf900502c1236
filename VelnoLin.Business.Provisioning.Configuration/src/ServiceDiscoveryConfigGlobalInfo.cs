using System.IO;

namespace VelnoLin.Business.Provisioning.Configuration
{
    public static class ServiceDiscoveryConfigGlobalInfo
    {
        /// <summary>Where on the deployment (public media) share the service discovery file lies.</summary>
        public static readonly string ServiceDiscoveryXmlDeploymentShareSubPath = Path.Combine("Setup", "Sidexis4");
    }
}
