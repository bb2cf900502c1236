/*
 * Adds media locking to the base factory's load hooks. Before loading, it locks the model and its
 * descendants and stores the returned unlock action on the model as a mixin. On failure it runs
 * that action. On success it hands the action to the result, so the lock lasts until the caller
 * unlocks. The mixin entry is removed in both cases, so it exists only for the duration of one
 * load.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Api.Planning.V4.Internal.Other;
using Evvovik.Api.Planning.V4.MediaModelTypes;
using Evvovik.Api.Planning.V4.Runtime.Media;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using IMediaFactory = Evvovik.Api.Planning.V4.Runtime.Media.IMediaFactory;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <inheritdoc />
    internal class MediaFactoryWithLocks : MediaFactoryBase, IMediaFactoryWithLocks
    {
        private readonly MediaLockHelper _mediaLockHelper;

        public MediaFactoryWithLocks(
            VolumeHeaderDataCache volumeHeaderDataCache,
            IMediaManager mediaManager,
            MediaLockHelper mediaLockHelper,
            IQueryService queryService,
            IHideMediaWorkflow hideMediaWorkflow,
            ILoggerService loggerService) : base(volumeHeaderDataCache, mediaManager, queryService, hideMediaWorkflow, loggerService)
        {
            _mediaLockHelper = mediaLockHelper;
        }

        protected override void OnBeforeLoading(IMediaBaseModel mbm)
        {
            // MediaLockHelper throws when the media is locked at another station. The base class
            // calls this hook outside its try block, so in that case nothing is stored and no
            // unlock runs.
            SetContext(mbm);
        }

        protected override void OnLoadFailed(IMediaBaseModel mbm)
        {
            UnlockAndRemoveContext(mbm);
        }

        protected override void OnLoaded(IMediaBaseModel mbm, UnlockableMedia unlockableMedia)
        {
            var context = GetContext(mbm);
            // Ownership of the unlock action passes to the result here; removing the context
            // afterwards does not release the lock.
            unlockableMedia.EnableUnlockMedia(context);
            RemoveContext(mbm);
        }

        /// <summary>
        /// Returns the context stored for the given media.
        /// </summary>
        private static Action GetContext(IMediaBaseModel mbm)
        {
            return mbm.Mixin().Get<MediaLockContext>().UnlockAction;
        }

        /// <summary>
        /// Unlocks the given media and removes the context stored for it.
        /// </summary>
        private static void UnlockAndRemoveContext(IMediaBaseModel mbm)
        {
            mbm.Mixin().Get<MediaLockContext>().UnlockAction();
            RemoveContext(mbm);
        }

        /// <summary>
        /// Removes the context stored for the given media.
        /// </summary>
        private static void RemoveContext(IMediaBaseModel mbm)
        {
            mbm.Mixin().Remove<MediaLockContext>();
        }

        /// <summary>
        /// Locks the given media and set its context object (dispose object).
        /// </summary>
        private void SetContext(IMediaBaseModel mbm)
        {
            // If the helper already holds a lock for this media guid, it returns the existing
            // unlock action instead of taking a new lock.
            var unlockAction = _mediaLockHelper.Lock(mbm);
            mbm.Mixin().Set(new MediaLockContext(unlockAction));
        }
    }
}
