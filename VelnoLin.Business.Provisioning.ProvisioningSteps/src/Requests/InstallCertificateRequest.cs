using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// The SSL certificate embedded as a resource in an assembly, the rights accounts get on its
    /// key and the ports it is bound to. Install and uninstall use the same request.
    /// </summary>
    public class InstallCertificateRequest : IInstallCertificate
    {
        public InstallCertificateRequest(string certificateAssembly, string certificateResource, string certificateThumbPrint, string certificatePassword, IEnumerable<CertificateRightsDescriptor> certificateRights, int[] sslPorts)
        {
            CertificateAssembly = certificateAssembly;
            CertificateResource = certificateResource;
            CertificateThumbPrint = certificateThumbPrint;
            CertificatePassword = certificatePassword;
            CertificateRights = certificateRights ?? new CertificateRightsDescriptor[0];
            SslPorts = sslPorts ?? new int[0];
        }

        public string CertificateAssembly { get; }

        public string CertificateResource { get; }

        public string CertificateThumbPrint { get; }

        public string CertificatePassword { get; }

        public IEnumerable<CertificateRightsDescriptor> CertificateRights { get; }

        public int[] SslPorts { get; }
    }
}
