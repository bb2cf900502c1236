using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.Models
{
    /// <summary>
    /// What the provisioning engine is asked to run: the kind of provisioning and its mode.
    /// </summary>
    public class ProvisioningOperation
    {
        public ProvisioningType ProvisioningType { get; set; }

        public ProvisioningMode ProvisioningMode { get; set; }
    }
}
