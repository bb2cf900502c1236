using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Data.Notifications.Dto.V1.Locks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;

namespace VelnoLin.Services.ReadWriteLockService
{
    /// <summary>
    /// The read/write lock service (<see cref="LockLogic"/> in the server role). Clients register
    /// under their name; the service keeps every held lock with its owner. Read locks of several
    /// owners may stand on one instance together; a lock above <see cref="LockLevel.Read"/>
    /// excludes every lock of other owners on that instance. Deregistering a client gives up all
    /// of its locks. Every lock taken or given up is published to the stations' lock clients
    /// (<see cref="LockInfosChangedNotification"/>).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class LockService : LockLogic, ILockService, IDisposable
    {
        private readonly object _dataLock = new object();
        private readonly Dictionary<string, ClientInfo> _clients = new Dictionary<string, ClientInfo>();
        private readonly List<ILockInfo> _heldLocks = new List<ILockInfo>();
        private readonly INotificationSendingManager _notificationSendingManager;

        /// <summary>
        /// Initializes a new service.
        /// </summary>
        /// <param name="name">The name of the service; a blank name is replaced by a generated one.</param>
        /// <param name="pingPeriod">The period in seconds the service announces to its partners (0 means no pinging; negative values count as 0).</param>
        /// <param name="loggerService">The logger service to be used (may be <c>null</c> in order to run without logging).</param>
        /// <param name="notificationSendingManager">The sending manager the lock changes are published through (<c>null</c> publishes none).</param>
        public LockService(string name, int pingPeriod, ILoggerService loggerService, INotificationSendingManager notificationSendingManager = null)
            : base(name, LockPartnerType.Server, loggerService)
        {
            _notificationSendingManager = notificationSendingManager;
            PingPeriod = pingPeriod < 0 ? 0 : pingPeriod;
            ServiceName = Name;
            IsRunning = true;

            Logger?.Info($"Created read/write lock service with name '{GetNameOrDefault(Name)}'.");
        }

        /// <summary>
        /// The ping period in seconds announced to the partners.
        /// </summary>
        public int PingPeriod { get; }

        /// <summary>
        /// The name the service is known by (the constructor's name until <see cref="Initialize"/> gives another).
        /// </summary>
        public string ServiceName { get; private set; }

        public bool IsRunning { get; private set; }

        public bool IsFaulted { get; private set; }

        public bool IsDisposed { get; private set; }

        #region ILockService

        /// <inheritdoc />
        public void Initialize(string name)
        {
            ThrowIfDisposed();

            if (!string.IsNullOrWhiteSpace(name))
            {
                ServiceName = name;
            }

            IsRunning = true;
            Logger?.Info($"Initialized read/write lock service with name '{GetNameOrDefault(ServiceName)}'.");
        }

        /// <inheritdoc />
        public void Register(string clientId)
        {
            ThrowIfDisposed();

            if (string.IsNullOrWhiteSpace(clientId))
            {
                throw CreateClientIdInvalidFault(clientId);
            }

            lock (_dataLock)
            {
                if (!_clients.ContainsKey(clientId))
                {
                    _clients.Add(clientId, new ClientInfo(clientId));
                    Logger?.Info($"The client '{clientId}' has registered at the read/write lock service '{GetNameOrDefault(ServiceName)}'.");
                }
            }
        }

        /// <inheritdoc />
        public void Deregister(string clientId)
        {
            if (clientId == null)
            {
                return;
            }

            lock (_dataLock)
            {
                if (_clients.Remove(clientId))
                {
                    var released = RemoveHeldLocks(lockInfo => lockInfo.Owner == clientId);
                    Logger?.Info($"The client '{clientId}' has deregistered from the read/write lock service '{GetNameOrDefault(ServiceName)}'; {released.Count} lock(s) were released.");
                    PublishLockInfosChanged(released, new List<ILockInfo>());
                }
            }
        }

        /// <inheritdoc />
        public void AcquireLocks(string clientId, IEnumerable<LockRequest> locksToAcquire)
        {
            ThrowIfDisposed();
            var requests = locksToAcquire?.ToList() ?? new List<LockRequest>();

            lock (_dataLock)
            {
                ThrowIfNotRegistered(clientId);

                foreach (var request in requests)
                {
                    ValidateRequest(request);
                }

                // All or nothing: every request is checked before any is granted.
                foreach (var request in requests.Where(request => request.Level != LockLevel.None))
                {
                    var conflictingLock = FindConflictingLock(clientId, request.InstanceId, request.Level);
                    if (conflictingLock != null)
                    {
                        Logger?.Info($"The client '{clientId}' cannot acquire a '{request.Level}' lock on '{request.InstanceId}', which '{conflictingLock.Owner}' holds at '{conflictingLock.Level}'.");

                        throw new FaultException<LockRequestInvalidFault>(
                            new LockRequestInvalidFault { PropertyName = nameof(LockRequest.Level), Request = request },
                            $"The instance '{request.InstanceId}' is locked by '{conflictingLock.Owner}' at level '{conflictingLock.Level}'.");
                    }
                }

                var removedLocks = new List<ILockInfo>();
                var addedLocks = new List<ILockInfo>();
                foreach (var request in requests.Where(request => request.Level != LockLevel.None))
                {
                    removedLocks.AddRange(RemoveHeldLocks(lockInfo => lockInfo.Owner == clientId && lockInfo.Id == request.Id));
                    var acquiredLock = new LockInfo
                    {
                        Id = request.Id,
                        Owner = clientId,
                        InstanceId = request.InstanceId,
                        Level = request.Level,
                        LockType = request.LockType,
                        PatientGuid = request.PatientGuid
                    };
                    _heldLocks.Add(acquiredLock);
                    addedLocks.Add(acquiredLock);
                }

                PublishLockInfosChanged(removedLocks, addedLocks);
            }
        }

        /// <inheritdoc />
        public void ReleaseLocks(string clientId, IEnumerable<LockRequest> locksToRelease)
        {
            ThrowIfDisposed();
            var requests = locksToRelease?.Where(request => request != null).ToList() ?? new List<LockRequest>();

            lock (_dataLock)
            {
                ThrowIfNotRegistered(clientId);

                var removedLocks = new List<ILockInfo>();
                foreach (var request in requests)
                {
                    // The lock granted for this request is released; a request not known by its
                    // id releases the client's locks on the instance. Nothing held is no error.
                    var released = RemoveHeldLocks(lockInfo => lockInfo.Owner == clientId && lockInfo.Id == request.Id);
                    if (released.Count == 0)
                    {
                        released = RemoveHeldLocks(lockInfo => lockInfo.Owner == clientId && lockInfo.InstanceId == request.InstanceId);
                    }

                    removedLocks.AddRange(released);
                }

                PublishLockInfosChanged(removedLocks, new List<ILockInfo>());
            }
        }

        /// <inheritdoc />
        public bool GetIsFaulted() => IsFaulted;

        /// <inheritdoc />
        public bool GetIsDisposed() => IsDisposed;

        /// <inheritdoc />
        public IList<ILockInfo> TryGetHeldLocks(string clientId, LockOwnerScope scope, IEnumerable<Guid> lockFilter, Guid? patientGuid)
        {
            ThrowIfDisposed();

            List<ILockInfo> heldLocks;
            lock (_dataLock)
            {
                ThrowIfNotRegistered(clientId);
                heldLocks = _heldLocks.ToList();
            }

            IEnumerable<ILockInfo> result;
            switch (scope)
            {
                case LockOwnerScope.All:
                    result = heldLocks;
                    break;
                case LockOwnerScope.Own:
                    result = heldLocks.Where(lockInfo => lockInfo.Owner == clientId);
                    break;
                case LockOwnerScope.Others:
                case LockOwnerScope.Patient:
                    result = heldLocks.Where(lockInfo => lockInfo.Owner != clientId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), $"The given owner scope '{scope}' is unknown and invalid.");
            }

            if (patientGuid.HasValue)
            {
                result = result.Where(lockInfo => lockInfo.PatientGuid == patientGuid);
            }

            if (lockFilter != null)
            {
                var instanceIds = new HashSet<Guid>(lockFilter);
                result = result.Where(lockInfo => instanceIds.Contains(lockInfo.InstanceId));
            }

            return result.ToList();
        }

        #endregion

        #region LockLogic

        /// <summary>
        /// Gets the held locks of the scope, restricted to the instances of the filter (all when null).
        /// </summary>
        public override IList<ILockInfo> TryGetHeldLocks(string requester, LockOwnerScope scope, IEnumerable<ILockInfo> lockFilter)
        {
            return TryGetHeldLocks(requester, scope, lockFilter?.Where(lockInfo => lockInfo != null).Select(lockInfo => lockInfo.InstanceId).ToList(), null);
        }

        /// <summary>
        /// The requester's locks at the service become the given ones (those another owner's lock
        /// stands against are left out); <c>null</c> changes nothing. Returns every held lock,
        /// the requester's included.
        /// </summary>
        public override IList<ILockInfo> Synchronize(string requester, IEnumerable<ILockInfo> locksToSynchronize)
        {
            ThrowIfDisposed();

            lock (_dataLock)
            {
                ThrowIfNotRegistered(requester);

                if (locksToSynchronize != null)
                {
                    var removedLocks = RemoveHeldLocks(lockInfo => lockInfo.Owner == requester);
                    var addedLocks = new List<ILockInfo>();

                    foreach (var lockInfo in locksToSynchronize.Where(lockInfo => lockInfo != null && lockInfo.Level != LockLevel.None))
                    {
                        if (FindConflictingLock(requester, lockInfo.InstanceId, lockInfo.Level) != null)
                        {
                            Logger?.Warn($"The lock of '{requester}' on '{lockInfo.InstanceId}' could not be synchronized as another owner holds a conflicting lock.");
                            continue;
                        }

                        var synchronizedLock = new LockInfo
                        {
                            Id = lockInfo.Id,
                            Owner = requester,
                            InstanceId = lockInfo.InstanceId,
                            Level = lockInfo.Level,
                            LockType = lockInfo.LockType,
                            PatientGuid = lockInfo.PatientGuid
                        };
                        _heldLocks.Add(synchronizedLock);
                        addedLocks.Add(synchronizedLock);
                    }

                    PublishLockInfosChanged(removedLocks, addedLocks);
                }

                return _heldLocks.ToList();
            }
        }

        /// <summary>
        /// Acquires each lock for the requester as far as no other owner's lock stands against it;
        /// a granted lock comes back with the requester as owner and the level now held (never
        /// below a level held before), a refused one with an empty owner. An unregistered
        /// requester gets an empty list.
        /// </summary>
        public override IList<ILockInfo> AcquireLocks(string requester, IEnumerable<ILockInfo> locksToAcquire)
        {
            ThrowIfDisposed();
            var result = new List<ILockInfo>();
            if (locksToAcquire == null)
            {
                return result;
            }

            lock (_dataLock)
            {
                if (!IsRegisteredClient(requester))
                {
                    return result;
                }

                var removedLocks = new List<ILockInfo>();
                var addedLocks = new List<ILockInfo>();
                foreach (var lockInfo in locksToAcquire.Where(lockInfo => lockInfo != null))
                {
                    if (lockInfo.InstanceId == Guid.Empty || FindConflictingLock(requester, lockInfo.InstanceId, lockInfo.Level) != null)
                    {
                        result.Add(ConstructLockInfo(string.Empty, lockInfo.InstanceId, lockInfo.Level));
                        continue;
                    }

                    var heldLock = _heldLocks.FirstOrDefault(held => held.Owner == requester && held.InstanceId == lockInfo.InstanceId);
                    var level = heldLock != null && heldLock.Level > lockInfo.Level ? heldLock.Level : lockInfo.Level;
                    removedLocks.AddRange(RemoveHeldLocks(held => held.Owner == requester && held.InstanceId == lockInfo.InstanceId));

                    var acquiredLock = new LockInfo
                    {
                        Id = lockInfo.Id,
                        Owner = requester,
                        InstanceId = lockInfo.InstanceId,
                        Level = level,
                        LockType = lockInfo.LockType,
                        PatientGuid = lockInfo.PatientGuid
                    };

                    if (level != LockLevel.None)
                    {
                        _heldLocks.Add(acquiredLock);
                        addedLocks.Add(acquiredLock);
                    }

                    result.Add(acquiredLock);
                }

                PublishLockInfosChanged(removedLocks, addedLocks);
            }

            return result;
        }

        /// <summary>
        /// Lowers each of the requester's locks to the given level (<see cref="LockLevel.None"/>
        /// gives it up); a level above the held one leaves the lock as it is. Each lock comes
        /// back at the level now held. An unregistered requester gets an empty list.
        /// </summary>
        public override IList<ILockInfo> ReleaseLocks(string requester, IEnumerable<ILockInfo> locksToRelease)
        {
            ThrowIfDisposed();
            var result = new List<ILockInfo>();
            if (locksToRelease == null)
            {
                return result;
            }

            lock (_dataLock)
            {
                if (!IsRegisteredClient(requester))
                {
                    return result;
                }

                var removedLocks = new List<ILockInfo>();
                var addedLocks = new List<ILockInfo>();
                foreach (var lockInfo in locksToRelease.Where(lockInfo => lockInfo != null))
                {
                    var heldLock = _heldLocks.FirstOrDefault(held => held.Owner == requester && held.InstanceId == lockInfo.InstanceId);
                    var heldLevel = heldLock?.Level ?? LockLevel.None;

                    if (lockInfo.Level > heldLevel)
                    {
                        result.Add(ConstructLockInfo(requester, lockInfo.InstanceId, heldLevel));
                        continue;
                    }

                    removedLocks.AddRange(RemoveHeldLocks(held => held.Owner == requester && held.InstanceId == lockInfo.InstanceId));

                    var releasedLock = new LockInfo
                    {
                        Id = heldLock?.Id ?? lockInfo.Id,
                        Owner = requester,
                        InstanceId = lockInfo.InstanceId,
                        Level = lockInfo.Level,
                        LockType = heldLock?.LockType ?? lockInfo.LockType,
                        PatientGuid = heldLock?.PatientGuid ?? lockInfo.PatientGuid
                    };

                    if (releasedLock.Level != LockLevel.None)
                    {
                        _heldLocks.Add(releasedLock);
                        addedLocks.Add(releasedLock);
                    }

                    result.Add(releasedLock);
                }

                PublishLockInfosChanged(removedLocks, addedLocks);
            }

            return result;
        }

        #endregion

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            lock (_dataLock)
            {
                _heldLocks.Clear();
                _clients.Clear();
            }

            IsRunning = false;
            IsDisposed = true;
            Logger?.Info($"The read/write lock service with name '{GetNameOrDefault(ServiceName)}' has been disposed.");
        }

        #region Helpers

        /// <summary>
        /// Read locks go together; any level above read excludes other owners' locks.
        /// </summary>
        private static bool AreCompatible(LockLevel requestedLevel, LockLevel heldLevel)
        {
            return requestedLevel == LockLevel.None ||
                   heldLevel == LockLevel.None ||
                   (requestedLevel == LockLevel.Read && heldLevel == LockLevel.Read);
        }

        private ILockInfo FindConflictingLock(string owner, Guid instanceId, LockLevel level)
        {
            return _heldLocks.FirstOrDefault(held => held.InstanceId == instanceId &&
                                                     held.Owner != owner &&
                                                     !AreCompatible(level, held.Level));
        }

        /// <summary>
        /// Removes the held locks that match and returns them.
        /// </summary>
        private List<ILockInfo> RemoveHeldLocks(Predicate<ILockInfo> match)
        {
            var removed = _heldLocks.FindAll(match);
            _heldLocks.RemoveAll(match);
            return removed;
        }

        /// <summary>
        /// Publishes the locks given up and taken to the stations' lock clients, one lock notification per patient.
        /// Called under the data lock, so the notifications follow each other as the changes did.
        /// </summary>
        private void PublishLockInfosChanged(IEnumerable<ILockInfo> removedLocks, IEnumerable<ILockInfo> addedLocks)
        {
            var lockInfos = removedLocks.Select(lockInfo => Common.Convert.ToNotificationLockInfo(lockInfo, LockInfoAction.Remove))
                .Concat(addedLocks.Select(lockInfo => Common.Convert.ToNotificationLockInfo(lockInfo, LockInfoAction.Add)));
            foreach (var patientLockInfos in lockInfos.GroupBy(lockInfo => lockInfo.PatientGuid))
            {
                _notificationSendingManager?.PublishNotification(new PublishLocksNotificationRequest(
                    new LockInfosChangedNotification { LockInfos = patientLockInfos.ToList() }, patientLockInfos.Key));
            }
        }

        private bool IsRegisteredClient(string clientId)
        {
            return clientId != null && _clients.ContainsKey(clientId);
        }

        private void ThrowIfNotRegistered(string clientId)
        {
            if (!IsRegisteredClient(clientId))
            {
                throw CreateClientIdInvalidFault(clientId);
            }
        }

        private static FaultException<ClientIdInvalidFault> CreateClientIdInvalidFault(string clientId)
        {
            return new FaultException<ClientIdInvalidFault>(
                new ClientIdInvalidFault { ClientId = clientId },
                $"The client '{GetNameOrDefault(clientId)}' is not registered at the lock service.");
        }

        private static void ValidateRequest(LockRequest request)
        {
            string invalidProperty = null;
            if (request == null)
            {
                invalidProperty = nameof(LockRequest);
            }
            else if (request.Id == Guid.Empty)
            {
                invalidProperty = nameof(LockRequest.Id);
            }
            else if (request.InstanceId == Guid.Empty)
            {
                invalidProperty = nameof(LockRequest.InstanceId);
            }
            else if (!Enum.IsDefined(typeof(LockLevel), request.Level))
            {
                invalidProperty = nameof(LockRequest.Level);
            }

            if (invalidProperty != null)
            {
                throw new FaultException<LockRequestInvalidFault>(
                    new LockRequestInvalidFault { PropertyName = invalidProperty, Request = request },
                    $"The lock request property '{invalidProperty}' is invalid.");
            }
        }

        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(LockService));
            }
        }

        #endregion
    }
}
