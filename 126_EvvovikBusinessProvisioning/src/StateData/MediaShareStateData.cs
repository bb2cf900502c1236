/*
 * State data for media share settings, holding a regular and a secure share. The alias inside the
 * namespace fixes MediaShare to the VelnoLin model type even though the Evvovik model namespace is
 * also imported.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    public class MediaShareStateData : IStateData 
    {
        #region Properties

        //generic
        public ProvisioningMode ProvisioningMode { get; set; }

        //MediaShareSettings
        public MediaShare MediaShare { get; set; }

        public MediaShare SecureMediaShare { get; set; }
        #endregion // Properties
    }
}
