using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Acquires, escalates, reduces and queries the read/write locks this client holds on
    /// patients, media and other objects (keyed by their Guid).
    /// </summary>
    public interface ILocker
    {
        /// <summary>
        /// Acquires the requested lock; disposing the container releases it.
        /// Throws <see cref="LockException"/> if the lock is held by others.
        /// </summary>
        ILockContainer Acquire(LockRequest lockRequest);

        /// <summary>
        /// Acquires all requested locks or none; disposing the container releases them.
        /// Throws <see cref="LockException"/> if one of them is held by others.
        /// </summary>
        ILockContainer Acquire(IEnumerable<LockRequest> lockRequests);

        Task<ILockContainer> AcquireAsync(LockRequest lockRequest);

        /// <summary>
        /// True if a lock of the given level on the object could be acquired now.
        /// </summary>
        bool CanAcquire(Guid guid, LockLevel lockLevel);

        /// <summary>
        /// The locks held on the given objects by the owners the scope selects.
        /// </summary>
        IEnumerable<ILockInfo> GetHeldLocks(IEnumerable<Guid> guids, LockOwnerScope lockOwnerScope = LockOwnerScope.All);

        /// <summary>
        /// Whether another station holds a write lock on the medium, and that lock.
        /// </summary>
        (bool IsWriteLocked, ILockInfo WriteLockInfo) IsMediumWriteLocked(Guid mediumGuid);

        /// <summary>
        /// Acquires the locks at the given levels, or raises the levels of locks already held.
        /// </summary>
        void AcquireOrEscalateLocks(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap);

        /// <summary>
        /// Acquires or escalates the locks where the held level is lower than the requested one.
        /// Returns the objects whose locks have to be reduced or released again later, and gives
        /// the locks held before the call through <paramref name="previouslyHeldLocks"/>.
        /// </summary>
        IList<Guid> ConditionallyAcquireOrEscalateLocks(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap, out IList<ILockInfo> previouslyHeldLocks);

        /// <summary>
        /// Reduces the locks to the given levels; a lock reduced to <see cref="LockLevel.None"/> is released.
        /// </summary>
        void ReduceOrReleaseLocks(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap);

        /// <summary>
        /// Puts the locks of the given objects back to the levels held before, releasing those
        /// that were not held before.
        /// </summary>
        void ReduceOrReleaseLocks(IList<Guid> guids, IList<ILockInfo> previouslyHeldLocks);
    }
}
