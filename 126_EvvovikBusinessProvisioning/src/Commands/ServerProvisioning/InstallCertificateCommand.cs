/*
 * Carries what the certificate install step needs through IInstallCertificate: the assembly and
 * resource names, thumbprint and password that identify the certificate, the rights descriptors to
 * grant, and the SSL ports. UninstallServerCertificateCommand has the identical property set on
 * the same contract.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepInstallCertificateDescription))]
    public class InstallCertificateCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IInstallCertificate
    {
        public string CertificateAssembly { get; set; }

        public string CertificateResource { get; set; }

        public string CertificateThumbPrint { get; set; }

        public string CertificatePassword { get; set; }

        public IEnumerable<CertificateRightsDescriptor> CertificateRights
        {
            get;
            set;
        }

        public int[] SslPorts { get; set; }
    }
}
