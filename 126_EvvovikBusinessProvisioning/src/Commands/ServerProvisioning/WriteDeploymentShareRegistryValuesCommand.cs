/*
 * Carries two pairs of strings through IWriteDeploymentShareRegistryValues, a registry value and a
 * share for the normal deployment share and another such pair for the secure share. None of the
 * four strings is checked.
 */
using VelnoLin.Business.Provisioning.Contracts;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepWriteDeploymentShareRegistryValueDescription))]
    public class WriteDeploymentShareRegistryValuesCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IWriteDeploymentShareRegistryValues
    {
        public string DeploymentShareRegistryValue { get; set; }

        public string DeploymentShare { get; set; }

        public string DeploymentSecureShareRegistryValue { get; set; }

        public string DeploymentSecureShare { get; set; }
    }
}
