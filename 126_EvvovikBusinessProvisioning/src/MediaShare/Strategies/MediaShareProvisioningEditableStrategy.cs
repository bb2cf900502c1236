/*
 * Editable media share strategy: it lets the user enter a media share and, for local shares only,
 * pick the folder. For a remote share the path field holds just the host name, and
 * GetMediaShareFromPath rebuilds the share from that host plus the separate share name. Local
 * shares round-trip through the full folder path together with the share name.
 */
using VelnoLin.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.MediaShare.Strategies
{
    public class MediaShareProvisioningEditableStrategy : MediaShareProvisioningStrategy
    {
        public MediaShareProvisioningEditableStrategy()
        {
            AllowMediaShareInput = true;
        }

        public override string GetAccordingMediaSharePath(bool isLocalMediaShare, VelnoLin.Business.Provisioning.Model.MediaShare mediaShare)
        {
            if (!isLocalMediaShare) {
                // Only the host part is shown, so a share on host srv appears as just srv; the
                // share name travels separately.
                return mediaShare.UncPath.HostName;
            }

            return mediaShare.LocalPath.FolderFullPath;
        }

        public override bool GetAllowChoosingMediaShareFolder(bool isLocalMediaShare)
        {
            return isLocalMediaShare;
        }

        public override VelnoLin.Business.Provisioning.Model.MediaShare GetMediaShareFromPath(bool isLocalMediaShare, string mediaSharePath, string shareName)
        {
            if (!isLocalMediaShare) {
                return VelnoLin.Business.Provisioning.Model.MediaShare.FromHostAndShareName(mediaSharePath, shareName);
            }

            return VelnoLin.Business.Provisioning.Model.MediaShare.FromLocalPath(mediaSharePath, shareName);
        }

        public override string GetMediaSharePathLabel(bool isLocalMediaShare)
        {
            if (!isLocalMediaShare) {
                return Evvovik.Provisioning.Common.Resources.Properties.Resources.StepMediaShareRemotePathLabel;
            }

            return Evvovik.Provisioning.Common.Resources.Properties.Resources.StepMediaShareLocalPathLabel;
        }
    }
}
