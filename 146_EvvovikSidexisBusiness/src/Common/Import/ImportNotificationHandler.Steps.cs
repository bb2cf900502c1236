using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    /// <summary>
    /// The steps that follow the registered callbacks once an import finished. Both run only for
    /// imports of this client, so that stations receiving the notification of another client's
    /// import neither process SLIDA input nor generate snapshots a second time.
    /// </summary>
    public partial class ImportNotificationHandler
    {
        /// <summary>
        /// New media may answer SLIDA input waiting for them, so the SLIDA input is processed
        /// again after a foreground import.
        /// </summary>
        private void HandleSlida(ImportFinishedNotification notification)
        {
            if (!IsOwnForegroundImport(notification))
            {
                return;
            }

            _eventAggregator.GetEvent<ProcessSlidaInputEvent>().Publish(new ProcessSlidaInputEventArgs());
        }

        /// <summary>
        /// Creates the snapshots of the imported media that need one. A medium that cannot be
        /// found or fails is logged and skipped, so the others still get theirs.
        /// </summary>
        private void HandleSnapshotGeneration(ImportFinishedNotification notification)
        {
            if (notification.ClientGuid != _notficationClientGuid)
            {
                return;
            }

            foreach (var mediaGuid in notification.MediaInfos.Distinct())
            {
                try
                {
                    if (!_mediaManager.DoesMediumExist(mediaGuid))
                    {
                        _logger.Warn($"No snapshot for imported medium {mediaGuid}: it does not exist.");
                        continue;
                    }

                    _mediaManager.GetMediaModel<IMediaBaseModel>(mediaGuid)?.CreateSnapshotIfNecessary();
                }
                catch (Exception exception)
                {
                    _logger.Warn($"Creating the snapshot of imported medium {mediaGuid} failed.", exception);
                }
            }
        }

        private bool IsOwnForegroundImport(ImportFinishedNotification notification)
        {
            return notification.ClientGuid == _notficationClientGuid && !notification.WasBackgroundImport;
        }
    }
}
