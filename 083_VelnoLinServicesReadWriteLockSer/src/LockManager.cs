/*
 * Wraps a LockClient built from the given lock service and forwards lock requests, held-lock
 * queries, connection-state changes and notification subscriptions to it. Lock info objects are
 * produced through LockLogic, with the manager's Name, which is read back from the client, as the
 * default owner. The client's LocalLocksChanged and IsRegisteredChanged events are relayed and
 * raised again with the manager as sender. Initialize only hands the name to the client. Dispose
 * disposes the client once and marks the manager disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Common;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Services.ReadWriteLockService.Client
{
    internal sealed class LockManager : ILockManager
    {
        /// <summary>
        /// Created in the constructor and disposed by Dispose; every operation and status property
        /// goes through it.
        /// </summary>
        private readonly LockClient _client;

        /// <summary>
        /// Set only by Dispose; IsDisposed also reports true when the client itself reports being
        /// disposed.
        /// </summary>
        private bool _isDisposed;

        public event EventHandler<EventArgs>? LocalLocksChanged;
        public event EventHandler<EventArgs>? IsRegisteredChanged;

        public LockManager(ILockService service, 
            ILoggerService? loggerService, 
            INotificationManager? notificationManager, 
            INotificationReceivingManager? notificationReceiver)
        {
            // Checked before the client is built, so a missing service fails at construction
            // instead of at first use.
            if (service == null)
                throw new ArgumentNullException(nameof(service), "The service instance that shall be used by the manager must not be null.");

            _client = new LockClient(service, loggerService, notificationManager, notificationReceiver);
            // Create receives the handler plus delegates that add and remove its wrapper on the
            // client's event, so client events reach OnLocalLocksChanged and
            // OnIsRegisteredChanged.
            OwsWeakEventHandler<LockManager, EventArgs>.Create(OnLocalLocksChanged,
                wh => _client.LocalLocksChanged += wh,
                wh => _client.LocalLocksChanged -= wh);

            OwsWeakEventHandler<LockManager, EventArgs>.Create(OnIsRegisteredChanged,
                wh => _client.IsRegisteredChanged += wh,
                wh => _client.IsRegisteredChanged -= wh);
        }

        public string Name => _client.Name;
        public bool IsRunning => _client.IsRunning;
        public bool IsFaulted => _client.IsFaulted;
        public bool IsDisposed => _isDisposed || _client.IsDisposed;

        public string ServiceName => _client.ServiceName;
        public bool IsServiceRunning => _client.IsServiceRunning;
        /// <summary>
        /// Fault and dispose state are asked of the client's Service on each read, not cached here.
        /// </summary>
        public bool IsServiceFaulted => _client.Service.GetIsFaulted();
        public bool IsServiceDisposed => _client.Service.GetIsDisposed();
        public bool IsRegistered => _client.IsRegistered;

        public void Initialize(string name)
        {
            _client.Initialize(name);
        }

        /// <summary>
        /// The owner is whatever Name the client reports at call time.
        /// </summary>
        public ILockInfo CreateLockInfo(Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid)
        {
            return LockLogic.CreateLockInfo(Name, id, instanceId, level, lockType, patientGuid);
        }

        public IList<ILockInfo> CreateLockInfos(IEnumerable<LockRequest> lockRequests)
        {
            return CreateLockInfos(Name, lockRequests);
        }

        public ILockInfo CreateLockInfo(LockRequest lockRequest)
        {
            return LockLogic.CreateLockInfo(Name, lockRequest.Id, lockRequest.InstanceId, lockRequest.Level, lockRequest.LockType, lockRequest.PatientGuid);
        }

        /// <summary>
        /// Unlike the other overloads, the caller chooses the owner here.
        /// </summary>
        public IList<ILockInfo> CreateLockInfos(string owner, IEnumerable<LockRequest> creationInfo)
        {
            return LockLogic.CreateLockInfos(owner, creationInfo);
        }

        public LockRequest CreateLockRequest(ILockInfo lockInfo)
        {
            return lockInfo.ToLockRequest();
        }

        public IList<ILockInfo> TryGetHeldLocks(LockOwnerScope scope, IEnumerable<Guid> lockFilter)
        {
            // Passes no patient filter, since default(Guid?) is null.
            return _client.TryGetHeldLocks(Name, scope, lockFilter, default(Guid?));
        }

        public void AcquireLock(LockRequest lockToAcquire)
        {
            // Wrapping the single request in a one-element list lets single and batch acquisition
            // share the client's AcquireLocks.
            AcquireLocks(new List<LockRequest> {lockToAcquire});
        }

        public void AcquireLocks(IEnumerable<LockRequest> locksToAcquire)
        {
            _client.AcquireLocks(locksToAcquire);
        }

        public void ReleaseLock(LockRequest lockToRelease)
        {
            // Same wrapping as AcquireLock, so single and batch release take one path.
            ReleaseLocks(new List<LockRequest> { lockToRelease });
        }

        public void ReleaseLocks(IEnumerable<LockRequest> locksToRelease)
        {
            _client.ReleaseLocks(locksToRelease);
        }

        public void HandleServerConnectionStateChanged(bool sidexisServerIsConnected)
        {
            _client.HandleServerConnectionStateChanged(sidexisServerIsConnected);
        }

        private void OnLocalLocksChanged(object? sender, EventArgs args)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null reference.
            var eventHandler = LocalLocksChanged;

            // The sender becomes this manager rather than the client, and a fresh EventArgs
            // replaces the incoming one.
            eventHandler?.Invoke(this, new EventArgs());
        }

        private void OnIsRegisteredChanged(object? sender, EventArgs args)
        {
            var eventHandler = IsRegisteredChanged;

            eventHandler?.Invoke(this, new EventArgs());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Later calls return here, so the client is disposed only once.
            if (_isDisposed) return;

            // clean up notifications
            _client.LocalLocksChanged -= OnLocalLocksChanged;

            _client.Dispose();

            // Set after the client is disposed; if that call throws, the flag stays false and a
            // later Dispose tries again.
            _isDisposed = true;
        }

        public void SubscribeToLockNotifications(Guid? patientKey)
        {
            // A null key selects the client overload without a patient key; otherwise the key's
            // value is passed. The other subscribe and unsubscribe methods follow the same rule.
            if (patientKey == null)
            {
                _client.SubscribeToLockNotifications();
                return;
            }

            _client.SubscribeToLockNotifications(patientKey.Value);
        }

        public async Task SubscribeToLockNotificationsAsync(Guid? patientKey, CancellationToken cancellationToken)
        {
            if (patientKey == null)
            {
                await _client.SubscribeToLockNotificationsAsync(cancellationToken).ConfigureAwait(false);
                return;
            }

            await _client.SubscribeToLockNotificationsAsync(patientKey.Value, cancellationToken).ConfigureAwait(false);
        }

        public void UnsubscribeFromLockNotifications(Guid? patientKey)
        {
            if (patientKey == null)
            {
                _client.UnsubscribeFromLockNotifications();
                return;
            }

            _client.UnsubscribeFromLockNotifications(patientKey.Value);
        }

        public async Task UnsubscribeFromLockNotificationsAsync(Guid? patientKey, CancellationToken cancellationToken)
        {
            if (patientKey == null)
            {
                await _client.UnsubscribeFromLockNotificationsAsync(cancellationToken);
                return;
            }

            await _client.UnsubscribeFromLockNotificationsAsync(patientKey.Value, cancellationToken);
        }

        public async Task UpdateHeldLocksAsync(CancellationToken cancellationToken)
        {
            // Completes when the client's update completes; its exceptions and cancellation
            // surface unchanged to the caller.
            await _client.UpdateHeldLocksAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
