/*
 * Holds lock ids with their lock levels and passes them once to the locker's ReduceOrReleaseLocks,
 * either from Release or Dispose or from the finalizer. It keeps only a weak reference to a target
 * object, and IsAlive reports whether that target is still reachable.
 */
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal sealed class WeakLockReleaser : IDisposable
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Guid, LockLevel> _lockedGuidsAndReduceLevels ;
        private bool _isDisposed;

        public WeakLockReleaser(ILocker locker, object target, IDictionary<Guid, LockLevel> lockedGuidsAndReduceLevels)
        {
            if (locker == null)
                throw new ArgumentNullException(nameof(locker));
            if (lockedGuidsAndReduceLevels == null)
                throw new ArgumentNullException(nameof(lockedGuidsAndReduceLevels));

            Locker = locker;
            Reference = new WeakReference(target);
            // Copies the caller's dictionary, so later changes to it do not change what gets
            // released.
            _lockedGuidsAndReduceLevels = new Dictionary<Guid, LockLevel>(lockedGuidsAndReduceLevels);
        }

        ~WeakLockReleaser()
        {
            // Dispose(false) still calls Release, so locks held by an undisposed instance are
            // handed back when it is finalized.
            Dispose(false);
        }

        public ILocker Locker { get; }
        public WeakReference Reference { get; }
        public IReadOnlyDictionary<Guid, LockLevel> LockedGuidsAndReduceLevels
        {
            get
            {
                lock (_lock)
                {
                    // Returns a copy taken under the lock, so callers never see the set while
                    // Release clears it.
                    return new Dictionary<Guid, LockLevel>(_lockedGuidsAndReduceLevels);
                }
            }
        }

	    public bool IsAlive => Reference.IsAlive;

        public void Release()
        {
            lock (_lock)
            {
                // An empty set skips the locker entirely, and clearing after the call makes every
                // later Release do nothing.
                if (_lockedGuidsAndReduceLevels.Any())
                {
                    Locker.ReduceOrReleaseLocks(_lockedGuidsAndReduceLevels);
                    _lockedGuidsAndReduceLevels.Clear();
                }
            }
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            // The locks are already released at this point, so the finalizer has nothing left to
            // do.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            Release();

            _isDisposed = true;
        }

        #endregion
    }
}
