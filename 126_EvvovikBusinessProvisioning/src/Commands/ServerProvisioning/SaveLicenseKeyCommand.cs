/*
 * Carries a license key, a configuration root and impersonation credentials through
 * ISaveLicenseKey. Its description resource names the step as saving the registration.
 */
using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Credentials;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepSaveRegistrationDescription))]
    public class SaveLicenseKeyCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ISaveLicenseKey
    {
        public UserCredentials ImpersonationUserCredentials { get; set; }

        public String LicenseKey { get; set; }

        public String ConfigurationRoot { get; set; }
    }
}
