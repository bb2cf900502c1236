using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Data.Notifications.Dto.V1.Locks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Common;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.ReadWriteLockService.Client
{
    /// <summary>
    /// Represents a lock client that registers with a lock service.
    /// </summary>
    internal sealed class LockClient : IDisposable
    {
        /// <summary>
        /// Local copy of held locks. Every read or write of this list goes through _dataMutex, and
        /// callers take a snapshot before they work on it.
        /// </summary>
        private readonly List<ILockInfo> _localLocks = new List<ILockInfo>();
        private readonly INotificationManager _notificationManager;
        private readonly INotificationReceivingManager _notificationReceivingManager;
        private NotificationSubscriptionResponse _globalSubscription;
        /// <summary>
        /// Number of callers that asked for the global subscription. The global subscription is
        /// removed only when this drops to zero.
        /// </summary>
        private int _globalSubscriptionCount;
        /// <summary>
        /// Number of callers that asked for the patient subscription for _patientGuid. It is
        /// counted even while the global subscription covers them.
        /// </summary>
        private int _patientRelatedSubscriptionCount;
        private NotificationSubscriptionResponse _patientRelatedSubscription;
        /// <summary>
        /// The only patient this instance follows. A subscription for a different patient is
        /// rejected until this is cleared.
        /// </summary>
        private Guid? _patientGuid;
        /// <summary>
        /// Guards _localLocks and the signal timestamps. SemaphoreSlim is not reentrant, so code
        /// that already holds it must never wait on it again.
        /// </summary>
        private readonly SemaphoreSlim _dataMutex = new SemaphoreSlim(1);
        /// <summary>
        /// Guards the subscription fields and both counters. It is taken before _dataMutex whenever
        /// both are held.
        /// </summary>
        private readonly SemaphoreSlim _subscriptionMutex = new SemaphoreSlim(1);
        private readonly ILogger Logger;
        private readonly object _connectionLock = new object();
        private bool _previousConnectionState;
        private DateTime _latestLifeSignsSignalled = DateTime.Now;
        private DateTime _latestServiceSignal = DateTime.Now;
        private bool _isRegistered;
        private bool _isServiceRunning;
        public event EventHandler<EventArgs> LocalLocksChanged;
        public event EventHandler<EventArgs> IsRegisteredChanged;
        private string _name;
        private bool _isRunning;

        private bool _isFaulted;
        private bool _isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="LockClient"/> class.
        /// </summary>
        public LockClient(ILockService service, ILoggerService loggerService, INotificationManager notificationManager, INotificationReceivingManager notificationReceivingManager)
        {
            if (service == null)
                throw new ArgumentNullException(nameof(service), "The service instance that shall be used by the client must not be null.");

            Logger = loggerService.GetLogger(GetType());
            this.service = service;
            ServiceName = string.Empty;
            _notificationManager = notificationManager;
            _notificationManager.ConnectionStateChanged += _notificationManager_ConnectionStateChanged;
            _notificationReceivingManager = notificationReceivingManager;
            _notificationManager.RegisterNotificationType(typeof(LockInfosChangedNotification));
            _globalSubscriptionCount = 0;
            _dataMutex = new SemaphoreSlim(1);
            _previousConnectionState = false;

            Logger?.Info("Created lock client.");
        }

        private void _notificationManager_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs connectionState)
        {
        }

        /// <summary>
        /// Handles a change of the connection state to the server.
        /// </summary>
        public void HandleServerConnectionStateChanged(bool sidexisServerIsConnected)
        {
            // The lock drops repeated reports of the same state, so a run of "connected" signals
            // triggers only one Connect.
            lock (_connectionLock)
            {
                if (sidexisServerIsConnected == _previousConnectionState)
                    return;

                _previousConnectionState = sidexisServerIsConnected;
            }

            // The rest runs outside the lock so that the service call in Connect does not block
            // other state reports.
            if (sidexisServerIsConnected)
            {
                Logger?.Debug("LockClient received HandleServerConnectionEstablished ");

                if (IsDisposed)
                    return;

                if (!IsRegistered)
                {
                    // _dataMutex is passed because this path does not hold it; SynchronizeInternal
                    // takes it itself.
                    Connect(_dataMutex);
                }
                else
                {
                    Logger?.Debug("Lockclient is already registered.");
                }
            }
            else
            {
                Logger?.Debug($"'{LockLogic.GetNameOrDefault(ServiceName)}' timed out, i.e. the lock manager '{LockLogic.GetNameOrDefault(Name)}' did not receive any signal or data from its service.");
                // A lost connection only marks the client unregistered. The local locks are kept
                // and are resynchronized on the next Connect.
                IsRegistered = false;
            }
        }

        /// <summary>
        /// Gets or sets the name of the lock client.
        /// </summary>
        public string Name
        {
            get => _name;
            private set { _name = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the lock client is running.
        /// </summary>
        public bool IsRunning
        {
            get => _isRunning;
            private set => _isRunning = value;
        }

        /// <summary>
        /// Gets a value indicating whether the lock client is faulted. Faulted clients should be disposed and created new to fix the problem.
        /// </summary>
        public bool IsFaulted
        {
            get => _isFaulted;
            private set
            {
                // Setting the same value again has no effect.
                if (_isFaulted == value) return;
                _isFaulted = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get => _isDisposed;
            private set { _isDisposed = value; }
        }

        #region ILockClient

        private readonly ILockService service;

        /// <summary>
        /// Gets the client's service.
        /// </summary>
        public ILockService Service => service;

        private string serviceName;

        /// <summary>
        /// Gets the client's service's name.
        /// </summary>
        public string ServiceName
        {
            get => serviceName;
            private set
            {
                if (serviceName == value) return;
                serviceName = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the client is registered.
        /// </summary>
        public bool IsRegistered
        {
            get => _isRegistered;
            private set
            {
                // IsRegisteredChanged is raised only on a real change, so repeated assignments of
                // the same value stay silent.
                bool valueChanged = _isRegistered != value;
                _isRegistered = value;

                if (valueChanged)
                {
                    Logger?.Info($"'{Name}' has changed its registration state to '{value}'.");
                    IsRegisteredChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the client's service is running.
        /// </summary>
        public bool IsServiceRunning
        {
            get => _isServiceRunning;
            private set { _isServiceRunning = value; }
        }

        /// <inheritdoc cref="ILockClient.Initialize(string)"/>
        public void Initialize(string name)
        {
            Name = name;
            IsRegistered = false;

            Logger?.Info($"Initialized read/write lock manager with name '{LockLogic.GetNameOrDefault(Name)}'.");
        }

        /// <inheritdoc cref="ILockClient.TryGetHeldLocks(string, LockOwnerScope, IEnumerable{Guid}?, Guid?)"/>
        public IList<ILockInfo> TryGetHeldLocks(string requester, LockOwnerScope scope, IEnumerable<Guid> lockFilters, Guid? patientGuid = null)
        {
            // If required by the class, throw if the object instance is disposed or faulted.
            if (ThrowExceptionIfObjectIsDisposedOrFaulted())
                throw new ObjectDisposedException(nameof(LockClient));

            try
            {
                IEnumerable<ILockInfo> localLocks = null;

                _dataMutex.Wait();
                try
                {
                    // A snapshot is taken so the filters run without holding the mutex and
                    // notifications are not held up.
                    localLocks = _localLocks.ToList();
                }
                finally
                {
                    _dataMutex.Release();
                }

                // The scope filter result is cast to IList before the lock filter is applied to
                // it.
                return LockLogic.TryApplyLockFilter(lockFilters, (IList<ILockInfo>)LockLogic.TryApplyScopeFilter(requester, scope, localLocks, patientGuid));
            }
            catch (Exception e)
            {
                Logger?.Error($"An exception occurred. The state is set to not registered.", e);

                // It is unknown whether the lock manager is still registered within the service. Therefore it is assumed that the registration has been lost.
                IsRegistered = false;

                throw;
            }
        }

        /// <inheritdoc cref="ILockClient.Synchronize(string)"/>
        public void Synchronize(string requester)
        {
            SynchronizeInternal(requester, _dataMutex);
        }

        /// <inheritdoc cref="ILockClient.AcquireLocks(IEnumerable{LockRequest})"/>
        public void AcquireLocks(IEnumerable<LockRequest> locksToAcquire)
        {
            PerformLockOperation(LockOperation.Acquire, locksToAcquire.ToList());
        }

        /// <inheritdoc cref="ILockClient.ReleaseLocks(IEnumerable{LockRequest})"/>
        public void ReleaseLocks(IEnumerable<LockRequest> locksToRelease)
        {
            // Releasing while unregistered only updates the local list. A later Connect
            // resynchronizes the state with the service anyway.
            if (!_isRegistered)
            {
                Logger.Warn("ReleaseLocks: The client ist not registered at the locking service.");
                ProcessLockOperationLocalUpdate(LockOperation.Release, locksToRelease.ToList());
                return;
            }

            PerformLockOperation(LockOperation.Release, locksToRelease.ToList());
        }

        /// <inheritdoc cref="IDisposable.Dispose()"/>
        public void Dispose()
        {
            // Call the main Dispose method to clean up managed and unmanaged resources.
            Dispose(true);

            // Take the class instance off the finalization queue and prevent from finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

        //
        // Summary:
        //     The lock client is subscribed to lock change notifications coming from the lock
        //     server.
        public void SubscribeToLockNotifications()
        {
            _subscriptionMutex.Wait();
            try
            {
                // A new global subscription replaces a patient subscription, because the global
                // one also delivers that patient's notifications.
                if (_globalSubscription == null)
                {
                    // Subscribe to LockInfoChangedNotifications.
                    if (_patientRelatedSubscription == null)
                    {
                        _globalSubscription = _notificationReceivingManager.SubscribeToNotificationType(new LockNotificationSubscriptionRequest<LockInfosChangedNotification>(OnLockInfosChanged, null));
                        _globalSubscriptionCount++;
                    }
                    else
                    {
                        _notificationReceivingManager.UnsubscribeFromNotificationType(_patientRelatedSubscription);
                        _patientRelatedSubscription = null;

                        _globalSubscription = _notificationReceivingManager.SubscribeToNotificationType(new LockNotificationSubscriptionRequest<LockInfosChangedNotification>(OnLockInfosChanged, null));
                        _globalSubscriptionCount++;
                    }
                }
                else
                {
                    // An extra caller only raises the count. The local list is not refreshed again
                    // on this path.
                    _globalSubscriptionCount++;
                    return; // The subscription already exists. Do not change it.
                }
            }
            finally
            {
                _subscriptionMutex.Release();
            }

            // The full list is loaded only for the first global subscriber. The service calls run
            // before _dataMutex is taken, because Connect takes it itself.
            var heldLocks = TryGetAllHeldLocks();

            _dataMutex.Wait();
            try
            {
                // Clear and refill so that locks known before, but no longer held at the service,
                // disappear.
                _localLocks.Clear();
                _localLocks.AddRange(heldLocks);
            }
            finally
            {
                _dataMutex.Release();
            }
        }

        //
        // Summary:
        //     The lock client is subscribed to lock change notifications coming from the lock
        //     server.
        public async Task SubscribeToLockNotificationsAsync(CancellationToken cancellationToken)
        {
            await _subscriptionMutex.WaitAsync(cancellationToken);
            try
            {
                // Same flow as the synchronous overload, but the service calls run on the thread
                // pool instead of under the mutex.
                if (_globalSubscription != null)
                {
                    _globalSubscriptionCount++;
                    return; // The subscription already exists. Do not change it.
                }

                if (_patientRelatedSubscription != null)
                {
                    _notificationReceivingManager.UnsubscribeFromNotificationType(_patientRelatedSubscription);
                    _patientRelatedSubscription = null;
                }

                _globalSubscription = await _notificationReceivingManager.SubscribeToNotificationTypeAsync(new LockNotificationSubscriptionRequest<LockInfosChangedNotification>(OnLockInfosChanged, null), cancellationToken).ConfigureAwait(false);
                _globalSubscriptionCount++;
            }
            finally
            {
                _subscriptionMutex.Release();
            }

            // The service call runs before _dataMutex is taken, so notifications are not blocked
            // during the network round trip.
            var heldLocks = await Task.Run(() => TryGetAllHeldLocks(), cancellationToken).ConfigureAwait(false);

            await _dataMutex.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                _localLocks.Clear();
                _localLocks.AddRange(heldLocks);
            }
            finally
            {
                _dataMutex.Release();
            }
        }

        //
        // Summary:
        //     The lock client is unsubscribed from lock change notifications coming from the
        //     lock server.
        public void UnsubscribeFromLockNotifications()
        {
            _subscriptionMutex.Wait();
            try
            {
                if (_globalSubscription != null)
                {
                    // Every subscribe must be matched by one unsubscribe. The subscription is
                    // removed only when the last caller leaves.
                    _globalSubscriptionCount--;

                    if (_globalSubscriptionCount != 0)
                        return; // Some other code still want to receive notifications. Do not unsubscribe.

                    _notificationReceivingManager.UnsubscribeFromNotificationType(_globalSubscription);
                    _globalSubscription = null;

                    // If a patient subscription was requested while the global one was active, it
                    // has to be created now so that caller keeps receiving that patient's changes.
                    if (!_patientGuid.HasValue)
                        return;

                    _patientRelatedSubscription = _notificationReceivingManager.SubscribeToNotificationType(new LockNotificationSubscriptionRequest<LockInfosChangedNotification>(OnLockInfosChanged, _patientGuid.Value));

                    IList<ILockInfo> heldLocks;
                    try
                    {
                        // The list is narrowed to the patient, because only the patient's
                        // notifications will keep it current from now on.
                        heldLocks = Service.TryGetHeldLocks(Name, LockOwnerScope.All, null, _patientGuid);
                    }
                    catch (FaultException<ClientIdInvalidFault>)
                    {
                        // If the lock service is restarted, all locks are lost and the clients are not registered anymore.
                        // Reconnect and retry service call.
                        Connect(_dataMutex);
                        // Connect gets _dataMutex here because only _subscriptionMutex is held on
                        // this path.
                        heldLocks = Service.TryGetHeldLocks(Name, LockOwnerScope.All, null, _patientGuid);
                    }

                    _dataMutex.Wait();
                    try
                    {
                        _localLocks.Clear();
                        _localLocks.AddRange(heldLocks);
                    }
                    finally
                    {
                        _dataMutex.Release();
                    }

                    LocalLocksChanged?.Invoke(this, new EventArgs());
                }
                else
                {
                    return; // No subscription exists. Do not try to unsubscribe it.
                }
            }
            finally
            {
                _subscriptionMutex.Release();
            }
        }

        //
        // Summary:
        //     The lock client is unsubscribed from lock change notifications coming from the
        //     lock server.
        public async Task UnsubscribeFromLockNotificationsAsync(CancellationToken cancellationToken)
        {
            // Wraps the blocking synchronous version so async callers do not block on the service
            // calls.
            await Task.Run(() => UnsubscribeFromLockNotifications(), cancellationToken);
        }

        //
        // Summary:
        //     The lock client is subscribed to lock change notifications of the given patient
        //     coming from the lock server.
        public void SubscribeToLockNotifications(Guid patientGuid)
        {
            _subscriptionMutex.Wait();
            try
            {
                if (_patientGuid.HasValue && _patientGuid.Value != patientGuid)
                {
                    // Only one instance of the lock client can handle a single patient at the same time.
                    throw new InvalidOperationException("There is already a patient related subscription for another patient.");
                }

                // While a global subscription exists, only the patient and the count are recorded.
                // The patient subscription is created later, when the global one is removed.
                if (_globalSubscriptionCount > 0)
                {
                    _patientGuid = patientGuid;
                    _patientRelatedSubscriptionCount++;
                    return;
                }

                _patientRelatedSubscriptionCount++;

                // The count was already raised above, so a repeated subscribe still needs a
                // matching unsubscribe.
                if (_patientRelatedSubscription != null)
                    return; // The subscription already exists. Do not change it.

                _patientRelatedSubscription = _notificationReceivingManager.SubscribeToNotificationType(new LockNotificationSubscriptionRequest<LockInfosChangedNotification>(OnLockInfosChanged, patientGuid));
                _patientGuid = patientGuid;
            }
            finally
            {
                _subscriptionMutex.Release();
            }

            // Locks are fetched without holding any mutex, because the service call may reconnect,
            // and Connect takes _dataMutex itself.
            var heldLocks = TryGetPatientHeldLocks();

            _dataMutex.Wait();
            try
            {
                // Remove all locks for this patient from the local list.
                _localLocks.RemoveAll(l => l.PatientGuid == patientGuid);
                _localLocks.AddRange(heldLocks);
            }
            finally
            {
                _dataMutex.Release();
            }

            LocalLocksChanged?.Invoke(this, new EventArgs());
        }

        //
        // Summary:
        //     The lock client is subscribed to lock change notifications of the given patient
        //     coming from the lock server.
        public async Task SubscribeToLockNotificationsAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            await _subscriptionMutex.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_patientGuid.HasValue && _patientGuid.Value != patientGuid)
                {
                    // Only one instance of the lock client can handle a single patient at the same time.
                    throw new InvalidOperationException("There is already a patient related subscription for another patient.");
                }

                if (_globalSubscriptionCount > 0)
                {
                    _patientGuid = patientGuid;
                    _patientRelatedSubscriptionCount++;
                    return;
                }

                _patientRelatedSubscriptionCount++;

                if (_patientRelatedSubscription != null)
                    return; // The subscription already exists. Do not change it.

                // Same order as the synchronous overload: validate the patient, count, then
                // subscribe only if no subscription exists.
                _patientRelatedSubscription = await _notificationReceivingManager.SubscribeToNotificationTypeAsync(new LockNotificationSubscriptionRequest<LockInfosChangedNotification>(OnLockInfosChanged, patientGuid), cancellationToken).ConfigureAwait(false);
                _patientGuid = patientGuid;
            }
            finally
            {
                _subscriptionMutex.Release();
            }

            var heldLocks = await Task.Run(() => TryGetPatientHeldLocks(), cancellationToken).ConfigureAwait(false);

            await _dataMutex.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // Remove all locks for this patient from the local list.
                _localLocks.RemoveAll(l => l.PatientGuid == patientGuid);
                _localLocks.AddRange(heldLocks);
            }
            finally
            {
                _dataMutex.Release();
            }

            LocalLocksChanged?.Invoke(this, new EventArgs());
        }

        //
        // Summary:
        //     The lock client is unsubscribed from lock change notifications of the given
        //     patient coming from the lock server.
        public void UnsubscribeFromLockNotifications(Guid patientGuid)
        {
            _subscriptionMutex.Wait();
            try
            {
                // Unsubscribing a patient that is not followed, or a different one, throws instead
                // of changing the counter.
                if (!_patientGuid.HasValue)
                {
                    // The patient guid is not known.
                    throw new InvalidOperationException("The given patient was not subscribed.");
                }
                else if (_patientGuid.Value != patientGuid)
                {
                    // The patient guid differs from the subscribed one.
                    throw new ArgumentException("The patientGuid is invalid.");
                }

                _patientRelatedSubscriptionCount--;
                // At zero the patient is forgotten, which frees the instance to follow another
                // patient. While a global subscription exists there is no patient subscription
                // object to remove.
                if (_patientRelatedSubscriptionCount == 0)
                {
                    if (_patientRelatedSubscription != null)
                    {
                        _notificationReceivingManager.UnsubscribeFromNotificationType(_patientRelatedSubscription);
                        _patientRelatedSubscription = null;
                    }

                    _patientGuid = null;
                }
            }
            finally
            {
                _subscriptionMutex.Release();
            }
        }

        //
        // Summary:
        //     The lock client is unsubscribed from lock change notifications of the given
        //     patient coming from the lock server.
        public async Task UnsubscribeFromLockNotificationsAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            // Wraps the blocking synchronous version so async callers do not block on the service
            // call.
            await Task.Run(() => UnsubscribeFromLockNotifications(patientGuid));
        }

        //
        // Summary:
        //     Replaces the locally known locks of other owners with the locks held for the
        //     subscribed patient.
        //
        // Parameters:
        //   cancellationToken:
        //     Task cancellationToken.
        public async Task UpdateHeldLocksAsync(CancellationToken cancellationToken)
        {
            // The locks are read with patient scope, outside the mutex.
            var heldLocks = await Task.Run(() => GetPatientHeldLocks(), cancellationToken).ConfigureAwait(false);

            _dataMutex.Wait();
            try
            {
                // The client's own locks are kept as they are, because they are already maintained
                // locally by acquire and release. Only other owners' entries are replaced.
                this._localLocks.RemoveAll(l => l.Owner != Name);
                this._localLocks.AddRange(heldLocks);
            }
            finally
            {
                _dataMutex.Release();
            }

            LocalLocksChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns the later of the two times, so a timestamp never moves backwards when calls
        /// finish out of order.
        /// </summary>
        private static DateTime GetLatestValue(DateTime oldValue, DateTime newValue)
        {
            if (oldValue < newValue)
            {
                return newValue;
            }
            return oldValue;
        }

        private void Dispose(bool disposing)
        {
            Logger?.Debug($"Dispose method called with parameter '{nameof(disposing)}' set to '{disposing}'. The '{nameof(IsDisposed)}' flag is currently '{IsDisposed}'.");

            // Subscriptions are removed on every call. Because the fields are set to null, a
            // repeated Dispose does not unsubscribe twice.
            if (_globalSubscription != null)
            {
                _notificationReceivingManager.UnsubscribeFromNotificationType(_globalSubscription);
                _globalSubscription = null;
                _globalSubscriptionCount = 0;
            }

            if (_patientRelatedSubscription != null)
            {
                _notificationReceivingManager.UnsubscribeFromNotificationType(_patientRelatedSubscription);
                _patientRelatedSubscription = null;
            }

            // Deregistration runs only once, even if Dispose is called again.
            if (!IsDisposed)
            {
                IsRunning = false;

                Disconnect();

                IsDisposed = true;
            }

            Logger?.Debug($"Dispose method has been executed with parameter '{nameof(disposing)}' set to '{disposing}'. The '{nameof(IsDisposed)}' flag is now '{IsDisposed}'.");
        }

        /// <summary>
        /// Checks whether this instance is disposed or faulted.
        /// </summary>
        /// <returns>Returns <c>true</c> if the instance is faulted or disposed and <c>false</c> in every other case.</returns>
        private bool ThrowExceptionIfObjectIsDisposedOrFaulted()
        {
            // Returns a flag instead of throwing, so each caller decides whether to throw or to
            // return quietly.
            if (IsDisposed)
            {
                Logger?.Warn($"This instance with name '{LockLogic.GetNameOrDefault(Name)}' of type '{typeof(LockClient).FullName}' has already been disposed.");

                return true;
            }

            if (IsFaulted)
            {
                Logger.Warn($"This instance with name '{LockLogic.GetNameOrDefault(Name)}' of type '{typeof(LockClient).FullName}' is faulted.");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Let this lock client fail and stop.
        /// </summary>
        private void LetClientFail()
        {
            Logger?.Debug($"The method {nameof(LetClientFail)} has been called to let '{LockLogic.GetNameOrDefault(Name)}' fail and stop.");

            // Stop to run the lock client and mark it as faulted.
            IsFaulted = true;
            // A faulted client is not repaired here. The summary of IsFaulted expects it to be
            // disposed and created again.
            IsRunning = false;

            // Set the 'is registered' state to false.
            IsRegistered = false;
        }

        #region ReadWriterPrivateTools

        /// <summary>
        /// Tries to connect to the lock server.
        /// </summary>
        private void Connect(SemaphoreSlim dataMutex)
        {
            try
            {
                // Register must succeed before the synchronization below, because the service
                // takes the client id from Register.
                Service.Register(Name);

                Logger?.Info($"Registered with client id {Name} at locking server {ServiceName}.");

                // Synchronizes the locks using the normal synchronization flow.
                SynchronizeInternal(Name, dataMutex);

                // These are set only when Register did not throw. On an exception the client stays
                // unregistered and the next operation tries again.
                IsRegistered = true;
                IsRunning = true;
            }
            catch (Exception exception)
            {
                Logger?.Error($"An exception occurred while trying to connect to '{LockLogic.GetNameOrDefault(ServiceName)}'.", exception);
            }
            finally
            {
                // Set even when registration fails, because Connect reached the service call
                // either way.
                IsServiceRunning = true;
            }
        }

        /// <summary>
        /// Disconnects the lock manager from the lock service.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                // Only try to deregister, if a connection was successfully established before.
                if (IsRegistered)
                {
                    // Cleared before Deregister so that the client counts as unregistered even if
                    // Deregister throws.
                    IsRegistered = false;
                    Service.Deregister(Name);
                }
            }
            catch (Exception exception)
            {
                Logger?.Error($"An exception occurred while disconnecting from '{LockLogic.GetNameOrDefault(ServiceName)}'.", exception);
            }
        }

        /// <summary>
        /// Try to perform lock operations.
        /// </summary>
        /// <param name="lockOperation">The lock operation.</param>
        /// <param name="inputLocks">The input locks to perform the lock operation with.</param>
        private void PerformLockOperationServiceCall(LockOperation lockOperation, IEnumerable<LockRequest> inputLocks)
        {
            // Taken before the call, so the life-sign time shows when the client last knew the
            // service was reachable, not when the call returned.
            var past = DateTime.Now;

            // The scope lets through only this type, so OnLockInfosChanged can recognise the
            // notifications caused by this client and skip them.
            using (new NotificationScope(
                    NotificationScopeSelection.SpecifiedWhitelistUncastScope,
                    typeof(LockInfosChangedNotification)
                    ))
            {
                // Perform requested lock operations, i.e. acquire or release locks.
                switch (lockOperation)
                {
                    case LockOperation.Acquire:
                        Service.AcquireLocks(Name, inputLocks);
                        break;

                    case LockOperation.Release:
                        Service.ReleaseLocks(Name, inputLocks);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(lockOperation), $"The given lock operation '{lockOperation}' is unknown and invalid.");
                }
            }

            // The timestamps are updated only after the service call returned without an
            // exception.
            _dataMutex.Wait();
            try
            {
                _latestServiceSignal = GetLatestValue(_latestServiceSignal, DateTime.Now);
                _latestLifeSignsSignalled = GetLatestValue(_latestLifeSignsSignalled, past);
            }
            finally
            {
                _dataMutex.Release();
            }
        }

        /// <summary>
        /// Process local updates of the provided lock operation.
        /// </summary>
        /// <param name="lockOperation">The lock operation.</param>
        /// <param name="inputLocks">The input locks to perform the lock operation with.</param>
        private void ProcessLockOperationLocalUpdate(LockOperation lockOperation, IReadOnlyCollection<LockRequest> inputLocks)
        {
            // The input is converted so that every request becomes a lock info owned by this
            // client (Name).
            var lockInfos = Common.Convert.ToLockInfoEnumerable(Name, inputLocks);
            _dataMutex.Wait();
            try
            {
                // Update internal locks first, i.e. remove prior held locks.
                foreach (var lockToUpdate in lockInfos)
                {
                    // Each lock id is first removed so that no duplicates remain. For a release,
                    // that removal is the whole update.
                    _localLocks.RemoveAll(localLock => localLock.Id == lockToUpdate.Id);
                }

                // An acquire at level None does not add an entry, so its effect is the same as a
                // release of that id.
                if (lockOperation == LockOperation.Acquire)
                {
                    // Add all acquired locks with a level other than none.
                    _localLocks.AddRange(lockInfos.Where(lockToUpdate => lockToUpdate.Level != LockLevel.None));
                }
            }
            finally
            {
                _dataMutex.Release();
            }
        }

        /// <summary>
        /// Perform a lock operation, i.e. acquire or release locks.
        /// </summary>
        /// <param name="lockOperation">The lock operation.</param>
        /// <param name="lockRequests">The lock requests to perform the lock operation with.</param>
        private void PerformLockOperation(LockOperation lockOperation, IReadOnlyCollection<LockRequest> lockRequests)
        {
            // If required by the class, throw if the object instance is disposed or faulted.
            if (ThrowExceptionIfObjectIsDisposedOrFaulted())
                throw new ObjectDisposedException(nameof(LockClient));

            // A null or empty request list returns before any connection attempt or service call.
            if (lockRequests == null || !lockRequests.Any())
                return;

            if (!IsRegistered)
            {
                // A failed Connect does not throw. The service call below then fails with
                // ClientIdInvalidFault and goes through the retry path.
                Connect(_dataMutex);
            }
            try
            {
                Logger?.Info(LockRequestHelper.Dump(lockRequests, $"Perform '{lockOperation}' of locks: "));

                // Try to perform the lock operation.
                PerformLockOperationServiceCall(lockOperation, lockRequests);

                // If successful, update local locks.
                ProcessLockOperationLocalUpdate(lockOperation, lockRequests);
            }
            catch (FaultException<ClientIdInvalidFault> exception)
            {
                // After a service restart the client id is unknown, so the client registers and
                // synchronizes again, then retries exactly once. A second failure propagates.
                Logger?.Warn(exception.Message);

                // If the lock service is restarted, all locks are lost and the clients are not registered anymore.
                // Reconnect and retry service call.
                Connect(_dataMutex);

                // Retry locking service call and process local update.
                PerformLockOperationServiceCall(lockOperation, lockRequests);
                ProcessLockOperationLocalUpdate(lockOperation, lockRequests);
            }
            catch (FaultException<LockRequestInvalidFault> exception)
            {
                Logger?.Error($"Execute '{lockOperation}' at '{LockLogic.GetNameOrDefault(ServiceName)}' property {exception.Detail.PropertyName}  of {LockRequestHelper.Dump(exception.Detail.Request)} invalid.");

                // Invalid requests are logged with the name of the faulty property and then passed
                // on unchanged. No reconnect is tried for them.
                throw;
            }
        }

        /// <summary>
        /// Update the locally stored value of held locks.
        /// </summary>
        /// <param name="requester">The name of the requesters to synchronize.</param>
        /// <param name="dataMutex">The mutex guarding the local locks or <c>null</c> if the caller already holds it.</param>
        private void SynchronizeInternal(string requester, SemaphoreSlim dataMutex)
        {
            // A disposed or faulted client returns without touching the list, so Connect can still
            // finish without an exception.
            if (ThrowExceptionIfObjectIsDisposedOrFaulted())
                return;

            IList<ILockInfo> localLocksToSync;
            if (dataMutex != null)
            {
                dataMutex.Wait();
            }
            try
            {
                // Only the requester's own locks are sent. Locks of other owners come from queries
                // and notifications.
                localLocksToSync = _localLocks.Where(lockInfo => lockInfo.Owner == requester).ToList();
            }
            finally
            {
                if (dataMutex != null)
                {
                    dataMutex.Release();
                }
            }

            try
            {
                var past = DateTime.Now;

                // The whitelist is empty, so no notification type is marked as caused by this
                // client during synchronization.
                using (new NotificationScope(
                        NotificationScopeSelection.SpecifiedWhitelistUncastScope,
                        new Type[] { }
                        ))
                {
                    Logger?.Info(LockRequestHelper.Dump(localLocksToSync, "Synchronize locks: "));

                    // Synchronize locks. The service returns every held lock, this client's included.
                    localLocksToSync = Service.Synchronize(Name, localLocksToSync);
                }

                if (dataMutex != null)
                {
                    dataMutex.Wait();
                }
                try
                {
                    _latestServiceSignal = GetLatestValue(_latestServiceSignal, DateTime.Now);
                    _latestLifeSignsSignalled = GetLatestValue(_latestLifeSignsSignalled, past);

                    // Update local locks.
                    _localLocks.Clear();
                    _localLocks.AddRange(localLocksToSync);
                }
                finally
                {
                    if (dataMutex != null)
                    {
                        dataMutex.Release();
                    }
                }

                // Inform subscribers about new state.
                LocalLocksChanged?.Invoke(this, new EventArgs());
            }
            catch (Exception exception)
            {
                Logger?.Error($"An exception occurred while trying to synchronize with the read/write lock service with name '{LockLogic.GetNameOrDefault(ServiceName)}'. The read/write lock manager will set its state to not registered and returns the state of the locally known own held locks for this call.", exception);
                // Failures are logged and only clear the registration. The list keeps its previous
                // contents.
                IsRegistered = false;
            }
        }

        /// <summary>
        /// Determines whether the given notification lock level equals the given lock level.
        /// </summary>
        /// <returns>returns <c>true</c> if both levels are equal.</returns>
        private bool EqualLevel(NotificationLockLevel notificationLockLevel, LockLevel locklevel)
        {
            // Changes in or addition of levels requires changes in the if statements to stay consistent.
            if (locklevel == LockLevel.Read && notificationLockLevel == NotificationLockLevel.Read)
                return true;
            if (locklevel == LockLevel.ReadWrite && notificationLockLevel == NotificationLockLevel.Exclusive)
                return true;
            if (locklevel == LockLevel.None && notificationLockLevel == NotificationLockLevel.None)
                return true;
            if (locklevel == LockLevel.Write && notificationLockLevel == NotificationLockLevel.Write)
                return true;
            return false;
        }

        private void OnLockInfosChanged(object sender, NotificationEventArgs<LockInfosChangedNotification, string> args)
        {
            try
            {
                // Filter out local update notifications because local lock list is already up to date.
                if (args.TrackingId != default && args.TrackingId.GetValueOrDefault() == NotificationScope.GlobalInstanceGuid)
                    return;

                _dataMutex.Wait();
                try
                {
                    var notificationObjectString = args.NotificationDto.ToString();

                    Logger?.Debug("OnLockInfosChanged: " + notificationObjectString);

                    // Remove the locks of other owners that have been removed.
                    foreach (var lockInfo in args.NotificationDto.LockInfos.Where(lockInfo => lockInfo.Action == LockInfoAction.Remove && lockInfo.Owner != Name))
                    {
                        // A removal for an id that is not known locally is ignored. Only the first
                        // match is removed.
                        var localLock = _localLocks.FirstOrDefault(l => l.Id == lockInfo.Id);
                        if (localLock != null)
                        {
                            _localLocks.Remove(localLock);
                        }
                    }

                    // Add the locks of other owners that have been added.
                    var locksToAdd = args.NotificationDto.LockInfos.Where(lockInfo => lockInfo.Action == LockInfoAction.Add && lockInfo.Owner != Name);
                    // Additions are appended without a duplicate check by id.
                    _localLocks.AddRange(locksToAdd.Select(lockInfo => Common.Convert.ToLockInfo(lockInfo)));
                }
                finally
                {
                    _dataMutex.Release();
                }

                // Inform subscribers about the successfully processed notification, so their data is up to date.
                LocalLocksChanged?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                // Exceptions are logged and not passed on, so the notification dispatcher is not
                // disturbed.
                Logger?.Error(e);
            }
        }

        /// <summary>
        /// Gets all held locks and reconnects if the client is not registered.
        /// </summary>
        private IList<ILockInfo> TryGetAllHeldLocks()
        {
            // A failed Connect is not reported here. The service call then raises
            // ClientIdInvalidFault, and the retry below registers again.
            if (!IsRegistered)
            {
                Connect(_dataMutex);
            }
            try
            {
                // Called only after _dataMutex has been released, because Connect takes it.
                return Service.TryGetHeldLocks(Name, LockOwnerScope.All, null, null);
            }
            catch (FaultException<ClientIdInvalidFault>)
            {
                // If the lock service is restarted, all locks are lost and the clients are not registered anymore.
                // Reconnect and retry service call.
                Connect(_dataMutex);
                return Service.TryGetHeldLocks(Name, LockOwnerScope.All, null, null);
            }
        }

        /// <summary>
        /// Gets the held locks of the subscribed patient and reconnects if the client is not registered.
        /// </summary>
        private IList<ILockInfo> TryGetPatientHeldLocks()
        {
            if (!IsRegistered)
            {
                Connect(_dataMutex);
            }
            try
            {
                // Limited to the subscribed patient via _patientGuid. The owner scope is All, so
                // locks of every owner are included.
                return Service.TryGetHeldLocks(Name, LockOwnerScope.All, null, _patientGuid);
            }
            catch (FaultException<ClientIdInvalidFault>)
            {
                // If the lock service is restarted, all locks are lost and the clients are not registered anymore.
                // Reconnect and retry service call.
                Connect(_dataMutex);
                return Service.TryGetHeldLocks(Name, LockOwnerScope.All, null, _patientGuid);
            }
        }

        /// <summary>
        /// Gets the locks held for the subscribed patient.
        /// </summary>
        private IList<ILockInfo> GetPatientHeldLocks()
        {
            // No reconnect or retry here. A fault from the service reaches the caller.
            return Service.TryGetHeldLocks(Name, LockOwnerScope.Patient, null, _patientGuid);
        }

        #endregion ReadWriterPrivateTools
    }
}
