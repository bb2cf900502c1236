/*
 * State data for Windows service settings: the provisioning mode, the service name, and a user
 * name and password.
 */
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class WindowsServiceStateData : IStateData
    {
        #region Properties

        //generic
        public ProvisioningMode ProvisioningMode { get; set; }

        //WindowsServiceSettings

        public string ServiceName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
        #endregion // Properties
    }
}
