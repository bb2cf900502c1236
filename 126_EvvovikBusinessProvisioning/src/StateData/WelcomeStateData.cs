/*
 * State data for the welcome step. It holds the provisioning mode, two installed MSI products, the
 * version descriptor of a previous installation, the application server, and a regular and a
 * secure data path.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class WelcomeStateData : IStateData
    {
        #region Properties

        // generic
        public ProvisioningMode ProvisioningMode { get; set; }

        public MsiProduct InstalledXg { get; set; }

        public MsiProduct InstalledS4 { get; set; }

        public VersionDescriptor PreviouslyInstalledS4 { get; set; }

        #endregion // Properties

        //WelcomeSettings

        public string ApplicationServer { get; set; }

        public string PDataPath { get; set; }

        public string SecurePDataPath { get; set; }
    }
}
