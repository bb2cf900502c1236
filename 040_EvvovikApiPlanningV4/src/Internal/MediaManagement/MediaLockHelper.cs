using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Runtime.Media;

// ReSharper disable ArgumentsStyleNamedExpression
// ReSharper disable ArgumentsStyleLiteral

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Algorithm containing logic for locking and releasing media and their allocated locks.
    /// </summary>
    internal class MediaLockHelper : IDisposable
    {
        private readonly ILockManager _lockManager;
        /// <summary>
        /// A guid appears here only while its locks are held; it is added after a successful lock
        /// and removed in UnlockAction.
        /// </summary>
        private readonly Dictionary<Guid, MediaLock> _lockedMediaModels = new Dictionary<Guid, MediaLock>();
        private bool _isDisposed;

        public MediaLockHelper(
            ILockManager lockManager
            )
        {
            _lockManager = lockManager;
        }

        public event Action<DeprivedLock> MediaDeprived;
        public event Action<IMediaBaseModel> MediaLocked;
        public event Action<IMediaBaseModel> MediaReleased;

        /// <summary>
        /// Attempts to acquire write locks for the given media model and it descendants,
        /// or adds a read lock to the existing write lock (i.e. escalates the locks).
        /// </summary>
        public Action Lock(IMediaBaseModel mediaBaseModel)
        {
            lock (_lockedMediaModels)
            {
                // A repeated Lock on the same guid acquires nothing new and returns the existing
                // unlock action, so a single unlock releases every caller of it.
                if (_lockedMediaModels.ContainsKey(mediaBaseModel.Guid))
                {
                    return _lockedMediaModels[mediaBaseModel.Guid].Unlock;
                }

                var lockResult = TryLockMedia(mediaBaseModel);

                if (!lockResult.Success)
                {
                    // A failed acquisition records nothing in the dictionary, so a later call
                    // retries from scratch.
                    throw new MediaLockedException(
                        $"The media with guid {mediaBaseModel.Guid} is already locked at another station.");
                }

                // The local function captures this lock result, so the release returns exactly the
                // locks acquired here.
                void UnlockAction() => this.UnlockAction(mediaBaseModel, lockResult);

                _lockedMediaModels.Add(mediaBaseModel.Guid, new MediaLock(mediaBaseModel, UnlockAction));

                // The event is raised while the dictionary lock is still held, so handlers must
                // not block on this helper from another thread.
                MediaLocked?.Invoke(mediaBaseModel);

                return UnlockAction;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // The flag is set only after all locks are released, so a second call returns early;
            // the flag itself is not synchronized.
            if (_isDisposed)
            {
                return;
            }

            lock (_lockedMediaModels)
            {
                // The values are copied first because each Unlock removes its own entry from the
                // dictionary during the loop.
                foreach (var lockedMediaModel in _lockedMediaModels.Values.ToList())
                {
                    lockedMediaModel.Unlock();
                }
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Unlocks the given media model and  its descendants locked during last <see cref="Lock"/> call,
        /// and removes our record of acquiring this lock.
        /// </summary>
        private void UnlockAction(IMediaBaseModel mediaBaseModel, AggregatedMediaLocks lockResult)
        {
            lock (_lockedMediaModels)
            {
                // Calling unlock a second time finds no entry and does nothing, so repeated
                // unlocks are harmless.
                if (!_lockedMediaModels.ContainsKey(mediaBaseModel.Guid))
                {
                    return;
                }

                _lockedMediaModels.Remove(mediaBaseModel.Guid);

                // New locks are released and previously held locks are stepped back down to their
                // earlier level.
                _lockManager.ReduceOrReleaseLocks(lockResult.AcquiredLocks.ToList(), lockResult.PreviouslyHeldLocks.ToList());

                MediaReleased?.Invoke(mediaBaseModel);
            }
        }

        /// <summary>
        /// Attempts to acquire write locks for the given image data object and it descendants,
        /// or adds a read lock to the existing write lock (i.e. escalates the locks).
        /// </summary>
        private AggregatedMediaLocks TryLockMedia(IMediaBaseModel media)
        {
            // Distinct keeps ToDictionary from throwing when the tree reaches the same guid more
            // than once.
            var escalationById = media.MeAndDescendants()
                .Select(mediaBaseModel => mediaBaseModel.Guid)
                .Distinct()
                .ToDictionary(guid => guid, guid => VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel.Exclusive);

            // The lock manager is given every guid at the exclusive level; on failure the method
            // returns the empty result with Success false.
            return _lockManager.ConditionallyAcquireOrEscalateLocks(escalationById, out var acquiredLocks,
                    out var escalatedLocks)
                ? new AggregatedMediaLocks(media.Guid, escalationById.Keys, acquiredLocks, escalatedLocks)
                : new AggregatedMediaLocks();
        }
    }
}
