using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.PatientManagement;
using Evvovik.Sidexis.Business.Common.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.FindingManagement;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using Xunit;
using HipaaConfigurationChangedEvent = Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent;
using IPatientManagementHipaaConfigurationGateway = VelnoLin.Business.PatientManagement.Contracts.Configuration.IHipaaConfigurationGateway;

namespace Business.Tests
{
    public class HipaaAndFindingTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance and therefore its own folder, so stored configuration
        /// never carries over between tests.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "HipaaAndFindingTests", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // A test may never write anything, in which case the folder does not exist.
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        [Fact]
        public async Task SavedHipaaSettings_AreReadBackAndPublishedByThePatientManagementModelOfTheStation()
        {
            var configuration = new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(null), null, _root, "STATION-A");
            // One object is both sender and receiver, so what the gateway sends reaches the model
            // on the same station.
            var bus = new LoopbackNotificationBus();
            var gateway = new HipaaConfigurationGateway(configuration, bus);
            var eventAggregator = new OwsEventAggregator();
            // The model exists before the save, so it can react to the notification that the save
            // sends.
            using (new PatientManagementModel(null, null, null, null, eventAggregator, new PatientManagementTests.NullLoggerService(),
                       null, null, null, null, null, null, bus, gateway))
            {
                var published = new List<HipaaConfiguration>();
                // Subscribing before the save captures the configuration the model publishes.
                eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Subscribe(published.Add, true);

                // The default shows the last name. The save below turns it off, so the read-back
                // can only pass if it comes from storage.
                Assert.True(gateway.GetHipaaConfiguration().ShowLastName);

                ((IHipaaConfigurationWriter)gateway).SaveHipaaConfiguration(new HipaaConfigData
                {
                    ShowCardId = true,
                    ShowLastName = false,
                    ShowFirstName = true,
                    ShowBirthdate = false,
                    ShowPatientImage = false,
                    UseOnPatientTables = true,
                    UseOnPatientDetails = false,
                    UseOnPatientDisplay = true,
                });

                // Read through the patient management interface, not the writer interface used for
                // the save.
                var readBack = await ((IPatientManagementHipaaConfigurationGateway)gateway).GetHipaaConfigurationAsync();
                Assert.False(readBack.ShowLastName);
                Assert.False(readBack.ShowBirthDate);
                Assert.False(readBack.ShowPatientImage);
                Assert.True(readBack.UseOnPatientTables);
                Assert.True(readBack.UseOnPatientDisplay);
                // Not carried by the settings page: keeps its default.
                Assert.True(readBack.ShowBirthPlace);

                // Exactly one publication is expected for the single save.
                var stored = Assert.Single(published);
                Assert.False(stored.ShowLastName);
                Assert.True(stored.UseOnPatientTables);
            }
        }

        [Fact]
        public void SavedFindings_AreReadBackForTheirMediumWithRegionsAndDoctor()
        {
            var data = new FakeFindingData();
            // Key 7 must come back as ResponsibleDoctorId. GetAllUsers returns this same object,
            // so the read-back resolves the doctor to the same instance.
            var doctor = ProxyFake<IUserModel>.Create(("get_Key", args => 7));
            var userManager = ProxyFake<IUserManager>.Create(("GetAllUsers", args => new[] { doctor }));
            var media = new Medium();
            // The medium is known as key 42 with patient 5, and these become the record's media
            // and patient ids.
            var manager = new FindingManager(data, data, CreateMediaData(new MediaBaseDto { Key = 42, Guid = media.Guid, PatientKey = 5 }), userManager);

            var finding = new FindingModel
            {
                Title = "Caries",
                Description = "Caries distal",
                ResponsibleDoctor = doctor,
                AssociatedMediaBaseModel = media,
            };
            // "36, 37,36" is stored as "36,37": spaces are dropped, the repeated 36 is removed,
            // and the first-seen order is kept.
            finding.SetAnatomicRegion("36, 37,36");
            manager.SaveFindings(new IFindingModel[] { finding });

            var record = Assert.Single(data.Records);
            Assert.Equal(42, record.AssociatedMediaId);
            Assert.Equal(5, record.PatientId);
            Assert.Equal(7, record.ResponsibleDoctorId);
            Assert.Equal("36,37", record.AnatomicRegions);

            // HasFinding takes the media key, not the guid.
            Assert.True(manager.HasFinding(42));
            Assert.False(manager.HasFinding(43));
            var readBack = Assert.Single(manager.GetFindingsOfMedia(media));
            Assert.Equal(finding.Guid, readBack.Guid);
            Assert.Equal(new[] { "36", "37" }, readBack.ClassicRegions);
            Assert.Same(doctor, readBack.ResponsibleDoctor);
            Assert.Same(media, readBack.AssociatedMediaBaseModel);
        }

        [Fact]
        public async Task FindingCount_ReadsAllPagesOfTheMedium()
        {
            var data = new FakeFindingData();
            // A finding of medium 8 has to be left out of the count. Key 1000 keeps it clear of
            // the keys 1 to N below.
            data.Records.Add(new FindingDto { Key = 1000, Guid = Guid.NewGuid(), AssociatedMediaId = 8 });
            // The records span three pages, so a count that stops after one or two pages comes out
            // short.
            for (var i = 0; i < 2 * FindingManager.PageSize + 50; i++)
            {
                data.Records.Add(new FindingDto { Key = i + 1, Guid = Guid.NewGuid(), AssociatedMediaId = 9, IsDeleted = i % 10 == 0 });
            }

            var manager = new FindingManager(data);

            // The 25 subtracted are the deleted ones, i = 0, 10, 20, …. That figure only holds
            // while 2 * PageSize + 50 is between 241 and 250.
            Assert.Equal(2 * FindingManager.PageSize + 50 - 25, await manager.CountFindingsAsync(9));
        }

        [Fact]
        public void SavingFindings_OneWithoutStoredMediumStoresNone()
        {
            var data = new FakeFindingData();
            var storedMedium = new Medium();
            var manager = new FindingManager(data, data, CreateMediaData(new MediaBaseDto { Key = 42, Guid = storedMedium.Guid, PatientKey = 5 }));
            var stored = new FindingModel { Title = "a", AssociatedMediaBaseModel = storedMedium };
            // This medium is unknown to the media data.
            var unstored = new FindingModel { Title = "b", AssociatedMediaBaseModel = new Medium() };

            // The unknown medium makes the whole save fail, and the finding with a known medium is
            // not stored either.
            Assert.Throws<InvalidOperationException>(() => manager.SaveFindings(new IFindingModel[] { stored, unstored }));
            Assert.Empty(data.Records);
        }

        /// <summary>
        /// The media data service knows the stored media by guid and key, with their patients.
        /// </summary>
        private static IMediaBaseDataService CreateMediaData(params MediaBaseDto[] media)
        {
            // Unknown guids and keys give null. The casts expect a Guid and an int as the first
            // argument.
            return ProxyFake<IMediaBaseDataService>.Create(
                ("GetByGuid", args => media.FirstOrDefault(m => m.Guid == (Guid)args[0])),
                ("GetByKey", args => media.FirstOrDefault(m => m.Key == (int)args[0])));
        }

        /// <summary>
        /// A medium model, named by its guid.
        /// </summary>
        private sealed class Medium : IIdentifyable
        {
            public Guid Guid { get; } = Guid.NewGuid();
        }

        /// <summary>
        /// Delivers each notification to the callbacks registered for its class, as the notification service
        /// delivers it to all stations, the sending one too.
        /// </summary>
        private sealed class LoopbackNotificationBus : INotificationSender, INotificationReceiver
        {
            /// <summary>
            /// Type and callback pairs, delivered in registration order.
            /// </summary>
            private readonly List<Tuple<Type, Action<object>>> _callbacks = new List<Tuple<Type, Action<object>>>();

            /// <summary>
            /// The connection events never fire; handlers are dropped.
            /// </summary>
            public event Action CommunicationEstablished { add { } remove { } }
            public event Action CommunicationLost { add { } remove { } }

            public Guid ClientGuid { get; } = Guid.NewGuid();

            public ReadOnlyCollection<Type> RegisteredMessageTypes =>
                new ReadOnlyCollection<Type>(_callbacks.Select(callback => callback.Item1).ToList());

            public void Inform(object notification)
            {
                // Matching callbacks are copied first, so a callback that registers or disposes
                // during delivery does not change the list being enumerated. IsInstanceOfType also
                // delivers derived notifications to registrations for a base type or interface.
                foreach (var callback in _callbacks.Where(c => c.Item1.IsInstanceOfType(notification)).ToList())
                {
                    callback.Item2(notification);
                }
            }

            public IDisposable RegisterFor<T>(Action<T> callback)
            {
                // The cast cannot fail because Inform only passes instances of T.
                var registration = Tuple.Create<Type, Action<object>>(typeof(T), notification => callback((T)notification));
                _callbacks.Add(registration);
                // Disposing removes this registration; a second dispose finds nothing left to
                // remove.
                return new Registration(() => _callbacks.Remove(registration));
            }

            private sealed class Registration : IDisposable
            {
                private readonly Action _dispose;

                public Registration(Action dispose) => _dispose = dispose;

                public void Dispose() => _dispose();
            }
        }

        /// <summary>
        /// Finding records in memory: pages by media id, and a store that gives new records a key.
        /// </summary>
        private sealed class FakeFindingData : IFindingDataService, IDataServiceBase<FindingDto>
        {
            public List<FindingDto> Records { get; } = new List<FindingDto>();

            public IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted) =>
                Page(Records.Where(r => r.PatientId == patientId), pageSize, pageIndex, includeDeleted);

            public IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex, bool includeDeleted) =>
                Page(Records.Where(r => r.AssociatedMediaId == mediaId), pageSize, pageIndex, includeDeleted);

            public FindingDto Save(FindingDto item)
            {
                // Only a key of 0 counts as new. Saving an item with a key leaves Records
                // unchanged. Count + 1 is unique only while records are added through this method
                // and none are deleted.
                if (item.Key == 0)
                {
                    item.Key = Records.Count + 1;
                    Records.Add(item);
                }

                return item;
            }

            public void Delete(int key) => Records.RemoveAll(r => r.Key == key);

            public Task<List<FindingDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<FindingDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<FindingDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<FindingDto> SaveAsync(FindingDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public List<FindingDto> GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();
            public FindingDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public FindingDto GetByKey(int key) => throw new NotSupportedException();

            private static IList<FindingDto> Page(IEnumerable<FindingDto> records, int pageSize, int pageIndex, bool includeDeleted) =>
                records.Where(r => includeDeleted || !r.IsDeleted).Skip(pageSize * pageIndex).Take(pageSize).ToList();
        }
    }
}
