/*
 * Carries the same certificate data as InstallCertificateCommand for the uninstall certificate
 * step, through the same IInstallCertificate contract: assembly and resource names, thumbprint,
 * password, rights descriptors and SSL ports. Only the description resource tells the two apart.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepUninstallCertificateDescription))]
    public class UninstallServerCertificateCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IInstallCertificate
    {
        public string CertificateAssembly { get; set; }

        public string CertificateResource { get; set; }

        public string CertificateThumbPrint { get; set; }

        public string CertificatePassword { get; set; }

        public IEnumerable<CertificateRightsDescriptor> CertificateRights { get; set; }

        public int[] SslPorts { get; set; }
    }
}
