using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Evvovik.Api.Common.V2.CoreServices;
using ApiLockManager = Evvovik.Api.Common.V2.CoreServices.ILockManager;
using OwsLockManager = VelnoLin.Services.ReadWriteLockService.Contracts.ILockManager;

namespace Evvovik.Api.Common.V2.Internal.CoreServices
{
    /// <summary>
    /// Tells add-ons when locks of this station were taken over by another client: whenever the station's locks change,
    /// the locks it held before and no longer holds are looked up among the other owners' locks.
    /// </summary>
    internal class LockManager : ApiLockManager
    {
        private readonly OwsLockManager _lockManager;
        private readonly List<Action<IDeprivedLocksInfo>> _callbacks = new List<Action<IDeprivedLocksInfo>>();
        /// <summary>
        /// Ids held at the last look, the baseline for working out which locks were lost.
        /// </summary>
        private HashSet<Guid> _ownLocks = new HashSet<Guid>();

        public LockManager(OwsLockManager lockManager)
        {
            _lockManager = lockManager ?? throw new ArgumentNullException(nameof(lockManager));
            _lockManager.LocalLocksChanged += OnLocalLocksChanged;
        }

        public IDisposable RegisterLocksDeprivedCallback(Action<IDeprivedLocksInfo> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            lock (_callbacks)
            {
                // The baseline is taken by the first callback. While none are registered changes
                // are not tracked, so a later first registration starts fresh.
                if (_callbacks.Count == 0)
                {
                    _ownLocks = GetOwnLocks();
                }

                _callbacks.Add(callback);
            }

            return new DisposableHandle(() =>
            {
                lock (_callbacks)
                {
                    // The event subscription remains; with no callbacks the handler returns at
                    // once.
                    _callbacks.Remove(callback);
                }
            });
        }

        private HashSet<Guid> GetOwnLocks()
        {
            // A null result counts as no locks held.
            return new HashSet<Guid>((_lockManager.TryGetHeldLocks(LockOwnerScope.Own, null) ?? new List<ILockInfo>()).Select(lockInfo => lockInfo.Id));
        }

        private void OnLocalLocksChanged(object sender, EventArgs e)
        {
            List<Action<IDeprivedLocksInfo>> callbacks;
            List<Guid> lost;
            lock (_callbacks)
            {
                if (_callbacks.Count == 0)
                {
                    return;
                }

                var ownLocks = GetOwnLocks();
                // Before {A, B}, now {B, C}: lost is [A]; C is new and not reported.
                lost = _ownLocks.Where(guid => !ownLocks.Contains(guid)).ToList();
                _ownLocks = ownLocks;
                // Copied so callbacks run outside the lock and may register or dispose without
                // deadlocking.
                callbacks = _callbacks.ToList();
            }

            if (lost.Count == 0)
            {
                return;
            }

            // A lock given up by this station is not held by anyone else; only those another owner holds now were deprived.
            foreach (var lockInfo in _lockManager.TryGetHeldLocks(LockOwnerScope.Others, lost) ?? new List<ILockInfo>())
            {
                // One info per taken lock, and every callback is called for each.
                var deprived = new DeprivedLocksInfo(lockInfo.Id, lockInfo.Owner);
                foreach (var callback in callbacks)
                {
                    callback(deprived);
                }
            }
        }

        private sealed class DeprivedLocksInfo : IDeprivedLocksInfo
        {
            public DeprivedLocksInfo(Guid deprivedMediaGuid, string clientFriendlyName)
            {
                DeprivedMediaGuid = deprivedMediaGuid;
                ClientFriendlyName = clientFriendlyName;
            }

            public Guid DeprivedMediaGuid { get; }

            public string ClientFriendlyName { get; }
        }
    }
}
