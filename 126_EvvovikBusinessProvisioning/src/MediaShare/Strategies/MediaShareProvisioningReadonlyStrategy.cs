/*
 * Read-only media share strategy: input and folder choice are both disabled, and one migration
 * label is used for local and remote shares alike. A remote share is shown by its full UNC folder
 * path and parsed back with FromUncPath, so the shareName argument is not used in that case. Local
 * shares use the folder path plus the share name.
 */
using VelnoLin.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.MediaShare.Strategies
{
    public class MediaShareProvisioningReadonlyStrategy : MediaShareProvisioningStrategy
    {
        public MediaShareProvisioningReadonlyStrategy()
        {
            AllowMediaShareInput = false;
        }

        public override string GetAccordingMediaSharePath(bool isLocalMediaShare, VelnoLin.Business.Provisioning.Model.MediaShare mediaShare)
        {
            if (!isLocalMediaShare) {
                return mediaShare.UncPath.FolderFullPath;
            }

            return mediaShare.LocalPath.FolderFullPath;
        }

        public override bool GetAllowChoosingMediaShareFolder(bool isLocalMediaShare)
        {
            // Always false, whatever the share location.
            return false;
        }

        public override VelnoLin.Business.Provisioning.Model.MediaShare GetMediaShareFromPath(bool isLocalMediaShare, string mediaSharePath, string shareName)
        {
            if (!isLocalMediaShare) {
                return VelnoLin.Business.Provisioning.Model.MediaShare.FromUncPath(mediaSharePath);
            }

            return VelnoLin.Business.Provisioning.Model.MediaShare.FromLocalPath(mediaSharePath, shareName);
        }

        public override string GetMediaSharePathLabel(bool isLocalMediaShare)
        {
            return Evvovik.Provisioning.Common.Resources.Properties.Resources.StepMediaShareMigrationPathLabel;
        }
    }
}
