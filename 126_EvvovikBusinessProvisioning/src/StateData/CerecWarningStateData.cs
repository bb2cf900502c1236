/*
 * Carries only the provisioning mode as state data for the Cerec warning step.
 */
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class CerecWarningStateData : IStateData
    {
        public ProvisioningMode ProvisioningMode { get; set; }
    }
}
