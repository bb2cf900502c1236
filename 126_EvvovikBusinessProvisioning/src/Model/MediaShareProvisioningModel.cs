/*
 * Holds the inputs for provisioning the media shares, including the mode, the previously installed
 * version, the public and secure shares, and folder lists that govern the secure share. It also
 * carries the setup source and the Windows service account credentials, and it has no behavior.
 */
using System;
using VelnoLin.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.Model
{
    using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

    public class MediaShareProvisioningModel
    {
        public Version PreviouslyInstalledS4VersionOrDefault { get; set; }

        
        public ProvisioningMode ProvisioningMode { get; set; }


        public MediaShare PublicMediaShare { get; set; }
        public MediaShare SecureMediaShare { get; set; }
        public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }

        public string[] SecureShareMandatoryFolderList { get; set; }

        public string[] SecureShareMoveFolderBlackList { get; set; }

        public string ServerSetupSource { get; set; }

        public string WindowsServiceUserName { get; set; }

        public string WindowsServiceUserPassword { get; set; }
    }
}
