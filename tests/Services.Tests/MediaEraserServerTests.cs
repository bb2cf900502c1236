using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.MediaEraser.ServerModule;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The server's patient eraser (part 031) run through its own RunNow/job/Erase path; only the
    /// services it is handed are fakes.
    /// </summary>
    public sealed class MediaEraserServerTests : IDisposable
    {
        private readonly string _pdataPath = Path.Combine(Path.GetTempPath(), "h022-eraser-" + Guid.NewGuid().ToString("N"));
        private readonly PatientDto _patient = new PatientDto { Key = 7, Guid = Guid.NewGuid(), IsDeleted = true, DeletionDate = DateTime.Now.AddDays(-400) };
        private readonly FakePatientDataService _patients = new FakePatientDataService();
        private readonly FakeLockManager _locks = new FakeLockManager("MediaEraser.Server");
        private readonly RecordingNotificationSender _notifications = new RecordingNotificationSender();
        private readonly List<OrderDto> _orders = new List<OrderDto>();

        public MediaEraserServerTests()
        {
            // The patient's folder is left empty by its media's erasure; only then is it removed.
            Directory.CreateDirectory(Path.Combine(_pdataPath, "P_7"));
            _patients.Stored.Add(_patient);
        }

        public void Dispose()
        {
            if (Directory.Exists(_pdataPath))
                Directory.Delete(_pdataPath, true);
        }

        [Fact]
        public void RunNow_ErasesSoftDeletedPatientWithItsFolderAndReleasesItsLock()
        {
            RunPatientEraser();

            Assert.Equal(new[] { 7 }, _patients.DeletedKeys);
            Assert.False(Directory.Exists(Path.Combine(_pdataPath, "P_7")));
            var notification = Assert.IsType<PatientNotification>(Assert.Single(_notifications.Sent));
            Assert.Equal(NotificationAction.Erase, notification.Action);
            Assert.Equal(_patient.Guid, notification.Patient.Guid);
            Assert.Empty(_locks.Held);
            Assert.Contains(_locks.Acquired, request => request.InstanceId == _patient.Guid && request.Level == LockLevel.ReadWrite);
        }

        [Fact]
        public void RunNow_KeepsPatientLockedByAnotherOwner()
        {
            _locks.Held.Add(new LockInfo { Id = Guid.NewGuid(), Owner = "Client.Workstation", InstanceId = _patient.Guid, Level = LockLevel.Read, LockType = LockType.Read });

            RunPatientEraser();

            Assert.Empty(_patients.DeletedKeys);
            Assert.True(Directory.Exists(Path.Combine(_pdataPath, "P_7")));
            Assert.Empty(_notifications.Sent);
            Assert.Equal("Client.Workstation", Assert.Single(_locks.Held).Owner);
        }

        [Fact]
        public void RunNow_KeepsPatientWhoseOpenOrderIsLockedByAnotherOwner()
        {
            var order = new OrderDto { Key = 3, Guid = Guid.NewGuid(), PatientId = 7 };
            _orders.Add(order);
            _locks.Held.Add(new LockInfo { Id = Guid.NewGuid(), Owner = "Client.Workstation", InstanceId = order.Guid, Level = LockLevel.Read, LockType = LockType.Read });

            RunPatientEraser();

            Assert.Empty(_patients.DeletedKeys);
            Assert.True(Directory.Exists(Path.Combine(_pdataPath, "P_7")));
            Assert.Empty(_notifications.Sent);
        }

        [Fact]
        public void DeletingAMediumsKeyValueStore_KeepsOtherMediaWhoseGuidSharesItsFirstFourCharacters()
        {
            var prefixFolder = Path.Combine(_pdataPath, "Metadata.KeyValueStore", "abcd");
            var medium = new Guid("abcd0000-0000-0000-0000-000000000001");
            var otherMedium = Path.Combine(prefixFolder, "abcd0000-0000-0000-0000-000000000002");
            Directory.CreateDirectory(Path.Combine(prefixFolder, medium.ToString("D")));
            Directory.CreateDirectory(otherMedium);
            var mediaEraserType = typeof(EraserServerModule).Assembly.GetType("Evvovik.MediaEraser.ServerModule.MediaEraser", true);
            var mediaEraser = Activator.CreateInstance(mediaEraserType, new NullLoggerService(), null, new ImmediateScheduler(), null,
                null, null, null, null, null, null, null, null, null, null);

            mediaEraserType.GetMethod("KeyValueStoreDeleteAll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mediaEraser, new object[] { medium, _pdataPath });

            Assert.False(Directory.Exists(Path.Combine(prefixFolder, medium.ToString("D"))));
            Assert.True(Directory.Exists(otherMedium));
        }

        private void RunPatientEraser()
        {
            var scheduler = new ImmediateScheduler();
            var emptyStores = new EmptyDataServices { Orders = _orders };
            Func<ILockManager> lockManagerFactory = () => _locks;
            Func<INotificationSender> notificationSenderFactory = () => _notifications;
            Func<IMediaShare> mediaShareFactory = () => new FakeMediaShare(_pdataPath);
            Func<INamespaceRepository> namespaceRepositoryFactory = () => emptyStores;
            Func<IPatientDataService> patientManagerFactory = () => _patients;
            Func<IFindingDataService> findingManagerFactory = () => emptyStores;
            Func<IOrderDataService> orderManagerFactory = () => emptyStores;
            Func<IMediaFrameDataService> mediaFrameManagerFactory = () => emptyStores;

            var assembly = typeof(EraserServerModule).Assembly;
            var mediaEraser = (IMediaEraser)Activator.CreateInstance(
                assembly.GetType("Evvovik.MediaEraser.ServerModule.MediaEraser", true),
                new NullLoggerService(), null, scheduler, null, lockManagerFactory, notificationSenderFactory, mediaShareFactory,
                namespaceRepositoryFactory, patientManagerFactory, findingManagerFactory, orderManagerFactory, mediaFrameManagerFactory,
                (Func<IMediaBaseDataService>)(() => emptyStores), (Func<IViewsetQueryService>)(() => null));
            var patientEraser = (IPatientEraser)Activator.CreateInstance(
                assembly.GetType("Evvovik.MediaEraser.ServerModule.PatientEraser", true),
                new NullLoggerService(), null, scheduler, null, lockManagerFactory, notificationSenderFactory, mediaShareFactory,
                namespaceRepositoryFactory, patientManagerFactory, findingManagerFactory, orderManagerFactory, mediaFrameManagerFactory,
                (Func<IMediaEraser>)(() => mediaEraser), (Func<IMediaSessionDataService>)(() => emptyStores),
                (Func<IMediaWorkspaceDataService>)(() => null));

            // The eraser's own default category (enabled, 30 days) is the one run.
            var category = patientEraser.GetSettings().RawDataCategories.Single();
            category.IsEnabled = true;
            patientEraser.RunNow(false, _pdataPath, category);

            Assert.Equal(1, scheduler.ExecutedJobs);
        }

        private sealed class ImmediateScheduler : IRawDataEraserScheduler
        {
            public int ExecutedJobs { get; private set; }
            public void RegisterJobFactory(IEraserSchedulerJobFactory factory) { }
            public void ExecuteJob(IEraserJob job) { ExecutedJobs++; job.Erase(); }
            public void TriggerShutdown() { }
            public void WaitForShutdownCompletion() { }
        }

        private sealed class FakeMediaShare : IMediaShare
        {
            public FakeMediaShare(string uncPath) { UncPath = uncPath; }
            public string UncPath { get; }
            public string GetAcquisitionTempDirectory() => throw new NotSupportedException();
        }

        private sealed class RecordingNotificationSender : INotificationSender
        {
            public List<object> Sent { get; } = new List<object>();
            public Guid ClientGuid { get; } = Guid.NewGuid();
            public void Inform(object notification) => Sent.Add(notification);
        }

        /// <summary>Stored patients; a deleted one is gone from later searches.</summary>
        private sealed class FakePatientDataService : IPatientDataService
        {
            public List<PatientDto> Stored { get; } = new List<PatientDto>();
            public List<int> DeletedKeys { get; } = new List<int>();
            public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false) => Stored.ToList();
            public void Delete(int key) { DeletedKeys.Add(key); Stored.RemoveAll(patient => patient.Key == key); }
            public PatientDto GetByKey(int key) => throw new NotSupportedException();
            public PatientDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public int PostPatientQueryCount(QueryList query) => throw new NotSupportedException();
            public PatientDto Save(PatientDto patient) => throw new NotSupportedException();
        }

        /// <summary>
        /// A lock service of one process: other owners' locks on an instance stand against any new
        /// lock above Read, as in the lock service.
        /// </summary>
        private sealed class FakeLockManager : ILockManager
        {
            public FakeLockManager(string name) { Name = name; }
            public List<ILockInfo> Held { get; } = new List<ILockInfo>();
            public List<LockRequest> Acquired { get; } = new List<LockRequest>();
            public string Name { get; }

            public ILockInfo CreateLockInfo(Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid) =>
                new LockInfo { Id = id, Owner = Name, InstanceId = instanceId, Level = level, LockType = lockType, PatientGuid = patientGuid };

            public LockRequest CreateLockRequest(ILockInfo lockInfo) =>
                new LockRequest(lockInfo.Id, lockInfo.InstanceId, lockInfo.Level, lockInfo.LockType, lockInfo.PatientGuid);

            public IList<ILockInfo> TryGetHeldLocks(LockOwnerScope scope, IEnumerable<Guid> lockFilter)
            {
                var ids = new HashSet<Guid>(lockFilter);
                return Held.Where(lockInfo => ids.Contains(lockInfo.InstanceId) && (scope != LockOwnerScope.Own || lockInfo.Owner == Name)).ToList();
            }

            public void AcquireLocks(IEnumerable<LockRequest> locksToAcquire)
            {
                var requests = locksToAcquire.ToList();
                var conflict = requests.FirstOrDefault(request => Held.Any(lockInfo => lockInfo.InstanceId == request.InstanceId && lockInfo.Owner != Name &&
                                                                                       (request.Level > LockLevel.Read || lockInfo.Level > LockLevel.Read)));
                if (conflict != null)
                    throw new FaultException<LockRequestInvalidFault>(new LockRequestInvalidFault { PropertyName = nameof(LockRequest.Level), Request = conflict });
                Acquired.AddRange(requests);
                Held.AddRange(requests.Select(CreateLockInfo));
            }

            public void ReleaseLocks(IEnumerable<LockRequest> locksToRelease)
            {
                var ids = new HashSet<Guid>(locksToRelease.Select(request => request.Id));
                Held.RemoveAll(lockInfo => ids.Contains(lockInfo.Id));
            }

            public ILockInfo CreateLockInfo(LockRequest lockRequest) =>
                CreateLockInfo(lockRequest.Id, lockRequest.InstanceId, lockRequest.Level, lockRequest.LockType, lockRequest.PatientGuid);

            public event EventHandler<EventArgs> LocalLocksChanged { add { } remove { } }
            public event EventHandler<EventArgs> IsRegisteredChanged { add { } remove { } }
            public bool IsRunning => true;
            public bool IsFaulted => false;
            public bool IsDisposed => false;
            public string ServiceName => "LockService";
            public bool IsServiceRunning => true;
            public bool IsServiceFaulted => false;
            public bool IsServiceDisposed => false;
            public bool IsRegistered => true;
            public void Initialize(string name) => throw new NotSupportedException();
            public IList<ILockInfo> CreateLockInfos(IEnumerable<LockRequest> lockRequests) => throw new NotSupportedException();
            public IList<ILockInfo> CreateLockInfos(string owner, IEnumerable<LockRequest> creationInfo) => throw new NotSupportedException();
            public void AcquireLock(LockRequest lockToAcquire) => throw new NotSupportedException();
            public void ReleaseLock(LockRequest lockToRelease) => throw new NotSupportedException();
            public void HandleServerConnectionStateChanged(bool sidexisServerIsConnected) => throw new NotSupportedException();
            public void SubscribeToLockNotifications(Guid? patientKey) => throw new NotSupportedException();
            public Task SubscribeToLockNotificationsAsync(Guid? patientKey, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void UnsubscribeFromLockNotifications(Guid? patientKey = null) => throw new NotSupportedException();
            public Task UnsubscribeFromLockNotificationsAsync(Guid? patientKey, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task UpdateHeldLocksAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
            public void Dispose() { }
        }

        /// <summary>Data stores holding nothing for the patient but the given orders: no media, sessions, findings or metadata.</summary>
        private sealed class EmptyDataServices : IMediaBaseDataService, IMediaSessionDataService, IFindingDataService, IOrderDataService,
            IMediaFrameDataService, INamespaceRepository
        {
            public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex) => new List<MediaBaseDto>();
            public IList<MediaSessionDto> GetAllByPatientGuid(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted) => new List<MediaSessionDto>();
            public IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted) => new List<FindingDto>();
            public IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex, bool includeDeleted) => new List<FindingDto>();
            public List<OrderDto> Orders { get; set; } = new List<OrderDto>();
            public IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted) => Orders.ToList();
            public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid mediaBaseGuid) => new List<MediaFrameDto>();
            public INamespace GetNamespaceFor(string name) => null;
            public IEnumerable<string> DeleteMetadata(Guid targetGuid, string pdataPath) => Enumerable.Empty<string>();

            public void Delete(int key) => throw new NotSupportedException();
            OrderDto IOrderDataService.GetByKey(int key) => throw new NotSupportedException();
            OrderDto IOrderDataService.GetByGuid(Guid guid) => throw new NotSupportedException();
            void IOrderDataService.Save(OrderDto order) => throw new NotSupportedException();
            public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void AddDeletionTagForPatientMedia(int patientId) => throw new NotSupportedException();
            public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void RemoveDeletionTag(int mediumId) => throw new NotSupportedException();
            public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void RemoveDeletionTagForPatientMedia(int patientId) => throw new NotSupportedException();
            public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public int GetPatientMediaCount(int patientId) => throw new NotSupportedException();
            public Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public bool DoesMediumExist(QueryList predicate) => throw new NotSupportedException();
            public Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IEnumerable<Guid> GetGuids(QueryList predicate) => throw new NotSupportedException();
            public Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IEnumerable<int> GetIds(QueryList predicate) => throw new NotSupportedException();
            public Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys) => throw new NotSupportedException();
            public Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public int? TryGetOrderIdByGuid(Guid mediumGuid) => throw new NotSupportedException();
            public Task<List<MediaBaseDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaBaseDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaBaseDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaBaseDto> SaveAsync(MediaBaseDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public List<MediaBaseDto> GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();
            public MediaBaseDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public MediaBaseDto Save(MediaBaseDto item) => throw new NotSupportedException();
            public MediaBaseDto GetByKey(int key) => throw new NotSupportedException();
            Task<List<MediaSessionDto>> IDataServiceBase<MediaSessionDto>.GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            Task<MediaSessionDto> IDataServiceBase<MediaSessionDto>.GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            Task<MediaSessionDto> IDataServiceBase<MediaSessionDto>.GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            Task<MediaSessionDto> IDataServiceBase<MediaSessionDto>.SaveAsync(MediaSessionDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            Task IDataServiceBase<MediaSessionDto>.DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            List<MediaSessionDto> IDataServiceBase<MediaSessionDto>.GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();
            MediaSessionDto IDataServiceBase<MediaSessionDto>.GetByGuid(Guid guid) => throw new NotSupportedException();
            MediaSessionDto IDataServiceBase<MediaSessionDto>.Save(MediaSessionDto item) => throw new NotSupportedException();
            MediaSessionDto IDataServiceBase<MediaSessionDto>.GetByKey(int key) => throw new NotSupportedException();
        }
    }
}
