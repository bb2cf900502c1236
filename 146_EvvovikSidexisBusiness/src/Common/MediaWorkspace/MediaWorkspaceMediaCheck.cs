using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    // The type, not the sibling namespace Evvovik.Sidexis.Business.Common.ConfirmMessage.
    using ConfirmMessage = VelnoLin.Business.Model.Contracts.Events.ConfirmMessage;

    public class MediaWorkspaceMediaCheck
    {
        private readonly IConfirmMessageController _confirmMessageController;

        public MediaWorkspaceMediaCheck(IConfirmMessageController confirmMessageController)
        {
            _confirmMessageController = confirmMessageController;
        }


        /// <summary>
        /// Zeigt eine Warnung an, sofern das übergebene Objekt das GeneralAcquisitionInfo besitzt, welches "AcquisitionWasInterrupted" enthält und diese "true" zurückgibt. <br />
        /// In diesem Fall konnte die Akquisition nicht Vollständig eingelesen werden und kann daher also nicht komplett angezeigt werden.
        /// </summary>
        /// <param name="mediaBaseModel">Das zu prüfende Medium.</param>
        public void CheckAcquisitionWasInterrupted(IMediaBaseModel mediaBaseModel) {
            // Each null-conditional step turns a missing AcquisitionInfo or General into null, and
            // "== true" maps that null to false, so media without acquisition data raise no
            // warning.
            var volumeIsIncomplete = mediaBaseModel.AcquisitionInfo?.General?.AcquisitionWasInterrupted == true;

            if (volumeIsIncomplete)
            {
                var message = Resources.Warning_IncompleteVolumeDisplayed;

                _confirmMessageController.Show(new ConfirmMessage(message));
            }

        }

        /// <summary>
        /// Shows at most one warning for the whole list, however many media were interrupted; an
        /// empty list yields none. A null entry in the list is dereferenced directly.
        /// </summary>
        public void CheckAcquisitionWasInterrupted(IList<IMediaBaseModel> media)
        {
            // Any stops at the first interrupted medium, so later entries are not inspected.
            var volumeIsIncomplete = media
                .Any(mediaBaseModel => mediaBaseModel.AcquisitionInfo?.General?.AcquisitionWasInterrupted == true);

            if (volumeIsIncomplete)
            {
                var message = Resources.Warning_IncompleteVolumeDisplayed;

                _confirmMessageController.Show(new ConfirmMessage(message));
            }
        }
    }
}
