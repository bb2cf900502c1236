/*
 * Checks a new name and/or preview image for an extension media model, then applies whichever
 * values were given and commits them. The model comes from the media manager by extension guid.
 * All checks run before the model is fetched, so bad input throws without changing the model. A
 * private helper runs a batch of actions and reports all of their failures together.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Services.Notifications.Contract;
using Evvovik.Api.Planning.V5.Runtime.Media;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    internal class MediaAttacher : IMediaAttacher
    {
        private readonly IMediaManager _mediaManager;
        private readonly IQueryService _queryService;
        private readonly LockController _lockController;
        private readonly MediaRegistrar _mediaRegistrar;
        private readonly INotificationSendingManager _notificationSendingManager;

        public MediaAttacher(IMediaManager mediaManager, MediaRegistrar mediaRegistrar,
            LockController lockController, IQueryService queryService, INotificationSendingManager notificationSendingManager)
        {
            _mediaManager = mediaManager;
            _mediaRegistrar = mediaRegistrar;
            _lockController = lockController;
            _queryService = queryService;
            _notificationSendingManager = notificationSendingManager;
        }

        /// <summary>
        /// A null argument means that value is left unchanged, but at least one of the two must be
        /// supplied.
        /// </summary>
        public void UpdateMedia(Guid extensionGuid, string mediaName = null, BitmapSource previewImage = null)
        {
            if (mediaName == null && previewImage == null)
                throw new ArgumentException($"Both MediaName and PreviewImage must not be null.");

            // The limit is 300 characters, so a 300-character name passes and a 301-character name
            // throws.
            if (mediaName != null && mediaName.Length > 300)
                throw new ArgumentException($"MediaName too long. Maximum length for MediaName is 300.");

            // Only an exact 150x150 image passes; for example, 150x149 or 151x150 throws.
            if (previewImage != null && (previewImage.PixelWidth != 150 || previewImage.PixelHeight != 150))
                throw new ArgumentException($"Preview image size mismatch. Size must be 150x150 pixels.");

            var mediaWithModel = _mediaManager.GetMediaModel<IExtensionMediaModel>(extensionGuid);

            if (previewImage != null)
            {
                // Clone works on a copy of the caller's bitmap rather than on the bitmap it passed
                // in.
                var image = (BitmapSource)previewImage.Clone();
                // The stored preview is the copy with its transparency replaced by black.
                mediaWithModel.PreviewImage = image.ReplaceTransparency(Colors.Black);
            }

            if (mediaName != null)
            {
                mediaWithModel.Name = mediaName;
            }

            // Update is called once, after both values are set, so name and image are committed
            // together.
            mediaWithModel.Update();
        }

        /// <summary>
        /// Runs every action even when earlier ones throw and skips null entries. A null sequence
        /// does nothing.
        /// </summary>
        private static void ExecuteActions(IEnumerable<Action> actions)
        {
            if (actions == null)
                return;

            var exceptions = new List<Exception>();

            foreach (var action in actions)
            {
                try
                {
                    action?.Invoke();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Failures are thrown only after the loop, as one AggregateException that holds every
            // caught exception in order.
            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }
    }
}
