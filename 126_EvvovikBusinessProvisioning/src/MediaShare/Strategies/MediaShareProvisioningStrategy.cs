/*
 * Chooses and defines how the media share step behaves for each provisioning mode. The factory
 * returns the editable strategy when the In check over FirstInstallation, XgMigration and Repair
 * passes, and the read-only strategy for any other mode. The abstract base fixes four queries,
 * each keyed on whether the share is local: path text, folder-choice permission, share parsing and
 * label. It also holds AllowMediaShareInput, which only subclasses can set.
 */
using VelnoLin.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.MediaShare.Strategies;

namespace Evvovik.Business.Provisioning.MediaShare.Strategies
{
    public static class MediaShareProvisioningStrategyFactory
    {
        public static MediaShareProvisioningStrategy Create(ProvisioningMode provisioningMode)
        {
            if (provisioningMode
                .In(ProvisioningMode.FirstInstallation,
                    ProvisioningMode.XgMigration,
                    ProvisioningMode.Repair)) {
                return new MediaShareProvisioningEditableStrategy();
            }
            return new MediaShareProvisioningReadonlyStrategy();
        }
    }

    public abstract class MediaShareProvisioningStrategy
    {
        public bool AllowMediaShareInput { get; protected set; }

        protected MediaShareProvisioningStrategy()
        {
        }

        public abstract string GetAccordingMediaSharePath(bool isLocalMediaShare,
                                                          VelnoLin.Business.Provisioning.Model.MediaShare mediaShare);

        public abstract bool GetAllowChoosingMediaShareFolder(bool isLocalMediaShare);

        public abstract VelnoLin.Business.Provisioning.Model.MediaShare GetMediaShareFromPath(
            bool isLocalMediaShare,
            string mediaSharePath,
            string shareName);

        public abstract string GetMediaSharePathLabel(bool isLocalMediaShare);
    }
}
