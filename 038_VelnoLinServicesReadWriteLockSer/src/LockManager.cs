namespace VelnoLin.Services.ReadWriteLockService
{
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <inheritdoc />
    internal sealed class LockManager : ILockManager
    {
        /// <summary>
        /// The client that is used by this manager instance.
        /// </summary>
        private readonly LockClient _client;

        /// <summary>
        /// Signals whether this object has been disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Instantiates a new lock manager.
        /// </summary>
        /// <param name="service">
        /// The lock service instance that will be used for communication.
        /// </param>
        /// <param name="name">
        /// The name (or ID) this manager shall be known as inside the system.
        /// </param>
        /// <param name="pingPeriod">
        /// The period (in seconds) between any two pings towards any of the lock services.
        /// May also be equal to or less than 0, signaling that the client shall not verify the connection by any means and
        /// will instead wait until it's forced to actively use the lock service in order to determine whether or not that service is still available.
        /// </param>
        /// <param name="loggerService">
        /// The logging service that is to be used for creating a dedicated logger instance.
        /// May also be null, disabling logging of any kind.
        /// </param>
        public LockManager(ILockService service, string name, int pingPeriod, ILoggerService loggerService)
        {
            // The service is checked here because it is the only argument the manager cannot do
            // without. Name, ping period and logger are passed on to the client as they are.
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service), "The service instance that shall be used by the manager must not be null.");
            }

            _client = new LockClient(service, name, pingPeriod, loggerService);
        }

        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~LockManager()
        {
            // The finalizer path still disposes the client, because Dispose(bool) does not look at
            // its flag.
            Dispose(false);
        }

        #region Properties
        /// <inheritdoc />
        public string Name
        {
            get { return _client.Name; }
        }

        /// <inheritdoc />
        public bool IsRunning
        {
            get { return _client.IsRunning; }
        }

        /// <inheritdoc />
        public bool IsFaulted
        {
            get { return _client.IsFaulted; }
        }

        /// <inheritdoc />
        public bool IsDisposed
        {
            // This reports disposed when either this manager or its client has been disposed.
            // Disposing the client by other means therefore also shows up here.
            get { return _client.IsDisposed ||
                         _isDisposed; }
        }

        /// <inheritdoc />
        public string ServiceName
        {
            get { return _client.ServiceName; }
        }

        /// <inheritdoc />
        public bool IsServiceRunning
        {
            // These service state properties ask the service on every read and do not cache the
            // answer.
            get { return _client.Service.GetIsRunning(); }
        }

        /// <inheritdoc />
        public bool IsServiceFaulted
        {
            get { return _client.Service.GetIsFaulted(); }
        }

        /// <inheritdoc />
        public bool IsServiceDisposed
        {
            get { return _client.Service.GetIsDisposed(); }
        }

        /// <inheritdoc />
        public bool IsRegistered
        {
            get { return _client.IsRegistered; }
        }
        #endregion

        #region Methods
        #region Lock Handling
        /// <inheritdoc />
        public bool EnterLock()
        {
            return _client.EnterLock();
        }

        /// <inheritdoc />
        public void ExitLock(bool isEntered)
        {
            _client.ExitLock(isEntered);
        }

        /// <inheritdoc />
        public ILockInfo CreateLockInfo(Guid instanceId, LockLevel level)
        {
            // The owner is always this manager's Name. Use the other overload to create infos on
            // behalf of another owner.
            return CreateLockInfo(Name, instanceId, level);
        }

        /// <inheritdoc />
        public ILockInfo CreateLockInfo(string owner, Guid instanceId, LockLevel level)
        {
            return _client.CreateLockInfo(owner, instanceId, level);
        }

        /// <inheritdoc />
        public IList<ILockInfo> CreateLockInfos(IEnumerable<KeyValuePair<Guid, LockLevel>> instanceIdsAndLockLevels)
        {
            // All given instances are grouped under this manager's Name as the single owner, so
            // the batch overload handles both cases.
            var creationInfo = new Dictionary<string, IEnumerable<KeyValuePair<Guid, LockLevel>>>
            {
                { Name, instanceIdsAndLockLevels }
            };

            return CreateLockInfos(creationInfo);
        }

        /// <inheritdoc />
        public IList<ILockInfo> CreateLockInfos(IEnumerable<KeyValuePair<string, IEnumerable<KeyValuePair<Guid, LockLevel>>>> creationInfo)
        {
            return _client.CreateLockInfos(creationInfo);
        }

        /// <inheritdoc />
        public IList<ILockInfo> TryGetHeldLocks(LockOwnerScope scope, IEnumerable<ILockInfo> lockFilter)
        {
            // The held locks are always requested in this manager's Name, whatever owners the
            // filter names.
            return _client.TryGetHeldLocks(Name, scope, lockFilter);
        }

        /// <inheritdoc />
        public bool AcquireLock(ILockInfo lockToAcquire)
        {
            // A single lock is wrapped in a list so that single and batch requests share one code
            // path and one success check.
            return AcquireLocks(new List<ILockInfo> { lockToAcquire });
        }

        /// <inheritdoc />
        public bool AcquireLock(ILockInfo lockToAcquire, out ILockInfo acquiredLock)
        {
            IList<ILockInfo> acquiredLocks;
            var result = AcquireLocks(new List<ILockInfo> { lockToAcquire }, out acquiredLocks);
            // If the client returns null, acquiredLock is also null. The result still comes from
            // the batch check, not from this element.
            acquiredLock = acquiredLocks?.FirstOrDefault();
            return result;
        }

        /// <inheritdoc />
        public bool AcquireLocks(IEnumerable<ILockInfo> locksToAcquire)
        {
            IList<ILockInfo> acquiredLocks;
            return AcquireLocks(locksToAcquire, out acquiredLocks);
        }

        /// <inheritdoc />
        public bool AcquireLocks(IEnumerable<ILockInfo> locksToAcquire, out IList<ILockInfo> acquiredLocks)
        {
            // The sequence is built into a list once, so the same items are sent and then checked.
            // A lazy sequence would otherwise be enumerated twice. Null stays null.
            var locks = locksToAcquire as IList<ILockInfo> ?? locksToAcquire?.ToList();
            acquiredLocks = _client.AcquireLocks(Name, locks);
            // Success is judged by comparing the requested locks against those the client
            // returned, not by whether the call completed.
            return _client.IsAcquisitionSuccessful(locks, acquiredLocks);
        }

        /// <inheritdoc />
        public bool ReleaseLock(ILockInfo lockToRelease)
        {
            return ReleaseLocks(new List<ILockInfo> { lockToRelease });
        }

        /// <inheritdoc />
        public bool ReleaseLock(ILockInfo lockToRelease, out ILockInfo releasedLock)
        {
            IList<ILockInfo> releasedLocks;
            var result = ReleaseLocks(new List<ILockInfo> { lockToRelease }, out releasedLocks);
            // If the client returns null, releasedLock is also null, and the result comes from the
            // batch check.
            releasedLock = releasedLocks?.FirstOrDefault();
            return result;
        }

        /// <inheritdoc />
        public bool ReleaseLocks(IEnumerable<ILockInfo> locksToRelease)
        {
            IList<ILockInfo> releasedLocks;
            return ReleaseLocks(locksToRelease, out releasedLocks);
        }

        /// <inheritdoc />
        public bool ReleaseLocks(IEnumerable<ILockInfo> locksToRelease, out IList<ILockInfo> releasedLocks)
        {
            // The list is built once, for the same reason as on acquisition, so the request and
            // the check see identical items.
            var locks = locksToRelease as IList<ILockInfo> ?? locksToRelease?.ToList();
            releasedLocks = _client.ReleaseLocks(Name, locks);
            return _client.IsReleaseSuccessful(locks, releasedLocks);
        }

        /// <inheritdoc />
        public bool IsAcquisitionSuccessful(ILockInfo input, ILockInfo output)
        {
            return _client.IsAcquisitionSuccessful(input, output);
        }

        /// <inheritdoc />
        public bool IsReleaseSuccessful(ILockInfo input, ILockInfo output)
        {
            return _client.IsReleaseSuccessful(input, output);
        }
        #endregion

        #region Disposal
        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed after an explicit dispose, so it cannot dispose the
            // client a second time.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls do nothing after the first one.
            if (!_isDisposed)
            {
                _client?.Dispose();
                _isDisposed = true;
            }
        }
        #endregion
        #endregion
    }
}
