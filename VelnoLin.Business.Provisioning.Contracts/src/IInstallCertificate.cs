using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// Describes a certificate to install with its key rights and SSL ports.
    /// </summary>
    public interface IInstallCertificate
    {
        string CertificateAssembly { get; }

        string CertificateResource { get; }

        /// <summary>
        /// The thumbprint is given apart from the assembly and resource, so both must refer to the
        /// same certificate.
        /// </summary>
        string CertificateThumbPrint { get; }

        string CertificatePassword { get; }

        IEnumerable<CertificateRightsDescriptor> CertificateRights { get; }

        /// <summary>
        /// An array, so one certificate can be tied to several SSL ports.
        /// </summary>
        int[] SslPorts { get; }
    }
}
