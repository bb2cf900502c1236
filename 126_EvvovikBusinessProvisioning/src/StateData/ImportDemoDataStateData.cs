/*
 * State data that pairs the provisioning mode with a flag for whether demo data is imported.
 */
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class ImportDemoDataStateData : IStateData
    {
        public ProvisioningMode ProvisioningMode { get; set; }

        public bool ImportDemoData { get; set; }
    }
}
