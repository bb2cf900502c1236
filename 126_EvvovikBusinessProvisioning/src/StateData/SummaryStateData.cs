/*
 * State data for the summary step: the provisioning mode, the install location and the server
 * setup source.
 */
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class SummaryStateData : IStateData
    {
        #region Properties

        public ProvisioningMode ProvisioningMode { get; set; }

        public string InstallLocation { get; set; }

        public string ServerSetupSource { get; set; }
        #endregion // Properties
    }
}
