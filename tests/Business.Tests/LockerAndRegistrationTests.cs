using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Locking;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The locker over lock managers (083) of the in-process lock service (038), two stations sharing it; and the
    /// registration manager over the patient manager that locks the registered patient through that locker.
    /// </summary>
    public class LockerAndRegistrationTests : IDisposable
    {
        /// <summary>
        /// One in-process service serves both managers, so the two lockers act as two stations
        /// sharing one lock service.
        /// </summary>
        private readonly LockService _service = new LockService("LockServiceUnderTest", 0, null);
        private readonly ILockManager _stationManager;
        private readonly ILockManager _otherManager;
        private readonly Locker _station;
        private readonly Locker _other;

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every test
        /// starts with no locks held.
        /// </summary>
        public LockerAndRegistrationTests()
        {
            _stationManager = CreateManager("station");
            _otherManager = CreateManager("other");
            _station = new Locker(_stationManager);
            _other = new Locker(_otherManager);
        }

        /// <summary>
        /// The managers are disposed before the service they were created on.
        /// </summary>
        public void Dispose()
        {
            _stationManager.Dispose();
            _otherManager.Dispose();
            _service.Dispose();
        }

        private ILockManager CreateManager(string name)
        {
            // Neither fake delivers notifications. A manager therefore sees other owners' locks
            // only after LockNotificationReaches pulls them.
            var manager = LockClientParticipantsFactory.CreateLockManager(_service, new PatientManagementTests.NullLoggerService(),
                new FakeNotificationManager(), new FakeNotificationReceivingManager());
            manager.Initialize(name);
            // A manager registers at the service with its first lock operation, as the station's does at start.
            var startLock = new LockRequest(Guid.NewGuid(), LockLevel.Read, LockType.Read);
            manager.AcquireLock(startLock);
            manager.ReleaseLock(startLock);
            return manager;
        }

        /// <summary>
        /// What the lock notification of the service does: the manager learns the locks of the other owners.
        /// </summary>
        private static void LockNotificationReaches(ILockManager manager) => manager.UpdateHeldLocksAsync(CancellationToken.None).Wait();

        /// <summary>
        /// Returns only the locker's own locks, sorted by level so a test can compare against a
        /// fixed array; it is empty once nothing is held.
        /// </summary>
        private LockLevel[] OwnLevels(Locker locker, Guid instance)
            => locker.GetHeldLocks(new[] { instance }, LockOwnerScope.Own).Select(lockInfo => lockInfo.Level).OrderBy(level => level).ToArray();

        [Fact]
        public void Acquire_BlocksOtherStationsUntilDisposed_AndNamesTheBlockingLock()
        {
            var medium = Guid.NewGuid();
            var container = _station.Acquire(new LockRequest(medium, LockLevel.Write, LockType.Write));
            // Without this pull the other locker would not know of the write lock.
            LockNotificationReaches(_otherManager);

            Assert.False(_other.CanAcquire(medium, LockLevel.Read));
            var (isWriteLocked, writeLock) = _other.IsMediumWriteLocked(medium);
            Assert.True(isWriteLocked);
            Assert.Equal("station", writeLock.Owner);
            // The holder itself is not reported as write-locked, because only locks of other
            // owners count here.
            Assert.False(_station.IsMediumWriteLocked(medium).IsWriteLocked);

            // The exception carries the reason and names the lock in the way by owner and
            // instance.
            var refused = Assert.Throws<LockException>(() => _other.Acquire(new LockRequest(medium, LockLevel.Read, LockType.Read)));
            Assert.Equal(LockerValidationState.WriteLocked, refused.LockerValidationState);
            var blocking = Assert.Single(refused.BlockingLockInfos);
            Assert.Equal(("station", medium), (blocking.Owner, blocking.InstanceId));

            container.Dispose();
            // Disposing a second time does not throw.
            container.Dispose();
            LockNotificationReaches(_otherManager);

            Assert.True(_other.CanAcquire(medium, LockLevel.Write));
            // Disposing the container released the station's lock.
            Assert.Empty(OwnLevels(_station, medium));
        }

        [Fact]
        public void AcquireOrEscalate_RaisesAReadLockUnlessAnotherReaderStands_AndReduceGoesBackStepByStep()
        {
            var patient = Guid.NewGuid();
            _station.AcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { [patient] = LockLevel.Read });
            using (_other.Acquire(new LockRequest(patient, LockLevel.Read, LockType.Read)))
            {
                // Read locks stand together; the escalation is refused and takes nothing.
                var refused = Assert.Throws<LockException>(() => _station.AcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { [patient] = LockLevel.Write }));
                // When a reader is in the way the state is Locked, not WriteLocked as it is when a
                // writer blocks.
                Assert.Equal(LockerValidationState.Locked, refused.LockerValidationState);
                Assert.Equal(new[] { LockLevel.Read }, OwnLevels(_station, patient));
            }

            _station.AcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { [patient] = LockLevel.Write });
            // A level held already is not taken again.
            _station.AcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { [patient] = LockLevel.Read });
            // Escalation adds a Write lock next to the Read lock instead of replacing it.
            Assert.Equal(new[] { LockLevel.Read, LockLevel.Write }, OwnLevels(_station, patient));
            LockNotificationReaches(_otherManager);
            Assert.False(_other.CanAcquire(patient, LockLevel.Read));

            // Reducing to Read gives up only the Write lock.
            _station.ReduceOrReleaseLocks(new Dictionary<Guid, LockLevel> { [patient] = LockLevel.Read });
            Assert.Equal(new[] { LockLevel.Read }, OwnLevels(_station, patient));
            LockNotificationReaches(_otherManager);
            Assert.True(_other.CanAcquire(patient, LockLevel.Read));
            // The station's remaining Read lock still keeps a writer out.
            Assert.False(_other.CanAcquire(patient, LockLevel.Write));

            // None gives up every level.
            _station.ReduceOrReleaseLocks(new Dictionary<Guid, LockLevel> { [patient] = LockLevel.None });
            Assert.Empty(OwnLevels(_station, patient));
        }

        [Fact]
        public void ConditionallyAcquire_ThrowsWhenAnotherOwnerHoldsOne_AndIsUndoneToTheLevelsHeldBefore()
        {
            var current = Guid.NewGuid();
            var target = Guid.NewGuid();
            _station.AcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { [current] = LockLevel.Read });
            // One entry escalates a lock that is already held; the other asks for a new lock.
            var map = new Dictionary<Guid, LockLevel> { [current] = LockLevel.Write, [target] = LockLevel.Write };

            using (_other.Acquire(new LockRequest(target, LockLevel.Write, LockType.Write)))
            {
                var refused = Assert.Throws<LockException>(() => _station.ConditionallyAcquireOrEscalateLocks(map, out _));
                // Only the instance held by the other owner is named as blocking.
                Assert.Equal(target, Assert.Single(refused.BlockingLockInfos).InstanceId);
            }

            // The returned guids are the instances locked or raised by this call. previouslyHeld
            // keeps the levels held before it, so the call can be undone.
            var acquired = _station.ConditionallyAcquireOrEscalateLocks(map, out var previouslyHeld);
            Assert.Equal(new[] { current, target }.OrderBy(guid => guid), acquired.OrderBy(guid => guid));

            // Undoing with previouslyHeld returns current to Read and frees target, which was not
            // held before.
            _station.ReduceOrReleaseLocks(acquired, previouslyHeld);
            Assert.Equal(new[] { LockLevel.Read }, OwnLevels(_station, current));
            Assert.Empty(OwnLevels(_station, target));
        }

        [Fact]
        public void Registration_OpensAndLocksThePatient_OnlyWhileTheRegisteredOneMayClose()
        {
            var eventAggregator = Task.Run(() => (IOwsEventAggregator)new OwsEventAggregator()).Result;
            // The patient manager locks through the station's locker, so its patient locks show in
            // OwnLevels.
            var patientManager = new PatientManager(new UnusedPatientDataService(), null, eventAggregator, locker: _station);
            var registration = new PatientRegistrationManager(patientManager, patientManager, eventAggregator);
            var raised = new List<PatientRegistrationChangedEventArgs>();
            var published = new List<PatientRegistrationChangedEventArgs>();
            registration.PatientRegistrationChanged += raised.Add;
            // Handled on the publishing thread, so the list is complete when the assertions run.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(published.Add, OwsThreadOption.PublisherThread, true);
            var first = new PatientModel(new PatientDto { Guid = Guid.NewGuid(), LastName = "First" });
            var second = new PatientModel(new PatientDto { Guid = Guid.NewGuid(), LastName = "Second" });

            registration.RegisterPatient(first);

            Assert.Same(first, registration.RegisteredPatient);
            Assert.Same(first, patientManager.CurrentPatientModel);
            // Registering opens the patient and holds a Read lock on it.
            Assert.Equal(new[] { LockLevel.Read }, OwnLevels(_station, first.Guid));

            using (patientManager.EnterPatientCloseProtection("editing"))
            {
                // While the open patient is protected from closing, only that same patient can be
                // registered again. Another patient or null is refused, and RegisterPatient
                // throws.
                Assert.True(registration.CanRegisterPatient(first));
                Assert.False(registration.CanRegisterPatient(second));
                Assert.False(registration.CanRegisterPatient(null));
                Assert.Throws<InvalidOperationException>(() => registration.RegisterPatient(second));
                Assert.Same(first, registration.RegisteredPatient);
            }

            // Another station edits the second patient: it cannot be opened, and the first one is closed already.
            using (_other.Acquire(new LockRequest(second.Guid, LockLevel.Write, LockType.Write)))
            {
                Assert.Throws<LockException>(() => registration.RegisterPatient(second));
            }

            // The failed open leaves nothing registered, and the first patient is not restored.
            Assert.Null(registration.RegisteredPatient);
            Assert.Null(patientManager.CurrentPatientModel);
            Assert.Empty(OwnLevels(_station, first.Guid));

            registration.RegisterPatient(second);
            // Closing the patient in the patient manager deregisters it too.
            patientManager.ClosePatientModel();

            Assert.Null(registration.RegisteredPatient);
            Assert.Empty(OwnLevels(_station, second.Guid));
            // Each change raises one (previous, current) pair. The failed attempt on second raised
            // only the close of first.
            Assert.Equal(new (Guid?, Guid?)[] { (null, first.Guid), (first.Guid, null), (null, second.Guid), (second.Guid, null) },
                raised.Select(args => (args.Previous?.Guid, args.Current?.Guid)).ToArray());
            // The aggregator event carries the same arguments, in the same order, as the .NET
            // event.
            Assert.Equal(raised, published);
        }

        /// <summary>A notification manager without a broker: the lock clients get no lock notifications.</summary>
        private sealed class FakeNotificationManager : INotificationManager
        {
            private readonly List<Type> _types = new List<Type>();

            public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }

            public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public void RegisterNotificationType(TypeRegistrationRequest registrationRequest) { }
            /// <summary>
            /// Registered types are remembered so that IsNotificationTypeRegistered answers
            /// consistently.
            /// </summary>
            public void RegisterNotificationType(Type type) => _types.Add(type);
            public bool CanRegisterNotificationType(NotificationContext context, Type notificationType) => true;
            public void RegisterMigrator(IMigrator migrator) { }
            public void UnregisterNotificationType(Type type) => _types.Remove(type);
            public void UnregisterMigrator(IMigrator migrator) { }
            public void ClearRegistrations() => _types.Clear();
            public bool IsNotificationTypeRegistered(NotificationContext context, Type notificationType) => _types.Contains(notificationType);
            public bool IsNotificationTypeRegistered(Type notificationType) => _types.Contains(notificationType);
            public IEnumerable<NotificationRegistryItem> GetRegistryItems(Type notificationType) => new NotificationRegistryItem[0];
            public IReadOnlyCollection<Type> NotificationTypes => _types;
            public ConnectionState ConnectionState => default(ConnectionState);
            public string ErrorMessage => null;
            public Guid ClientGuid { get; } = Guid.NewGuid();
            public string ClientId => ClientGuid.ToString();
            public void ChangeConnectionStateToError(string errorMessage) { }
            public void Dispose() { }
        }

        /// <summary>
        /// Every subscription gives null, and nothing is ever received.
        /// </summary>
        private sealed class FakeNotificationReceivingManager : INotificationReceivingManager
        {
            public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public string ClientId => "test";
            public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
                where TDto : class, INotification => null;
            public Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
                where TDto : class, INotification => Task.FromResult<NotificationSubscriptionResponse>(null);
            public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription) { }
            public Task UnbindSubscriptionsAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public void Dispose() { }
        }

        /// <summary>
        /// Every call throws, so registration has to work from the patient models given, without
        /// any call to the data service.
        /// </summary>
        private sealed class UnusedPatientDataService : IPatientDataService
        {
            public PatientDto GetByKey(int key) => throw new NotSupportedException();
            public PatientDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false) => throw new NotSupportedException();
            public int PostPatientQueryCount(QueryList query) => throw new NotSupportedException();
            public PatientDto Save(PatientDto patient) => throw new NotSupportedException();
            public void Delete(int key) => throw new NotSupportedException();
        }
    }
}
