using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// A participant's access to the lock service: it keeps the locks known to it and acquires
    /// and releases locks in its <see cref="Name"/>.
    /// </summary>
    public interface ILockManager : IDisposable
    {
        /// <summary>
        /// The add-on lock manager re-reads its own locks each time this is raised.
        /// </summary>
        event EventHandler<EventArgs> LocalLocksChanged;

        event EventHandler<EventArgs> IsRegisteredChanged;

        string Name { get; }

        bool IsRunning { get; }

        bool IsFaulted { get; }

        bool IsDisposed { get; }

        string ServiceName { get; }

        bool IsServiceRunning { get; }

        bool IsServiceFaulted { get; }

        bool IsServiceDisposed { get; }

        bool IsRegistered { get; }

        void Initialize(string name);

        ILockInfo CreateLockInfo(Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid);

        ILockInfo CreateLockInfo(LockRequest lockRequest);

        IList<ILockInfo> CreateLockInfos(IEnumerable<LockRequest> lockRequests);

        IList<ILockInfo> CreateLockInfos(string owner, IEnumerable<LockRequest> creationInfo);

        LockRequest CreateLockRequest(ILockInfo lockInfo);

        /// <summary>
        /// A null result is treated as "no locks" by callers here. They pass a null filter for all
        /// own locks, or a list of ids to narrow the lookup.
        /// </summary>
        IList<ILockInfo> TryGetHeldLocks(LockOwnerScope scope, IEnumerable<Guid> lockFilter);

        void AcquireLock(LockRequest lockToAcquire);

        void AcquireLocks(IEnumerable<LockRequest> locksToAcquire);

        void ReleaseLock(LockRequest lockToRelease);

        void ReleaseLocks(IEnumerable<LockRequest> locksToRelease);

        void HandleServerConnectionStateChanged(bool sidexisServerIsConnected);

        void SubscribeToLockNotifications(Guid? patientKey);

        Task SubscribeToLockNotificationsAsync(Guid? patientKey, CancellationToken cancellationToken);

        /// <summary>
        /// Because patientKey defaults to null, calling this with no argument passes null.
        /// </summary>
        void UnsubscribeFromLockNotifications(Guid? patientKey = null);

        Task UnsubscribeFromLockNotificationsAsync(Guid? patientKey, CancellationToken cancellationToken);

        Task UpdateHeldLocksAsync(CancellationToken cancellationToken);
    }
}
