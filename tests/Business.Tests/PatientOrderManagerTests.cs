using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Xunit;

namespace Business.Tests
{
    public class PatientOrderManagerTests
    {
        private static readonly DateTime BirthDate = new DateTime(1970, 5, 17);

        private readonly IOwsEventAggregator _eventAggregator;
        private readonly FakePatientDataService _patients = new FakePatientDataService();
        private readonly FakeOrderDataService _orders = new FakeOrderDataService();
        private readonly Dictionary<Guid, int> _orderKeysOfMedia = new Dictionary<Guid, int>();
        private readonly IMediaBaseDataService _media;

        public PatientOrderManagerTests()
        {
            // Created off the test thread: without a UI synchronization context subscribers run on the
            // publishing thread.
            _eventAggregator = Task.Run(() => (IOwsEventAggregator)new OwsEventAggregator()).Result;
            _media = ProxyFake<IMediaBaseDataService>.Create(
                ("TryGetOrderIdByGuid", args => _orderKeysOfMedia.TryGetValue((Guid)args[0], out var key) ? key : (int?)null),
                ("SearchMediaByOrderIds", args => (IList<MediaBaseDto>)_orderKeysOfMedia
                    .Where(pair => ((IList<int>)args[0]).Contains(pair.Value))
                    .Select(pair => new MediaBaseDto { Guid = pair.Key, OrderId = pair.Value })
                    .ToList()));
        }

        private PatientManager CreatePatientManager() => new PatientManager(_patients, _media, _eventAggregator);

        private OrderManager CreateOrderManager() => new OrderManager(_orders, _media, _eventAggregator);

        private PatientDto StorePatient(string firstName, string lastName, string cardId = null, bool isDeleted = false)
        {
            return _patients.Save(new PatientDto { Guid = Guid.NewGuid(), FirstName = firstName, LastName = lastName, BirthDate = BirthDate, CardId = cardId, IsDeleted = isDeleted });
        }

        [Fact]
        public void OpenPatient_BecomesCurrent_AndCloseTellsTheStakeholders()
        {
            var stored = StorePatient("Anna", "Berg");
            var manager = CreatePatientManager();
            var calls = new List<string>();
            var stakeholder = ProxyFake<IClosable>.Create(
                ("CanCloseQuery", _ => QueryObjection.None),
                ("OnClosing", _ => { calls.Add("closing"); return null; }),
                ("OnClosed", _ => { calls.Add("closed"); return null; }));
            manager.AttachPatientClosingStakeholder(stakeholder);

            var opened = manager.OpenPatientModel(stored.Guid);

            Assert.Same(opened, manager.CurrentPatientModel);
            Assert.Equal("Berg", opened.LastName);
            Assert.True(manager.CanClosePatientModel());

            manager.ClosePatientModel();

            Assert.Null(manager.CurrentPatientModel);
            Assert.Equal(new[] { "closing", "closed" }, calls);
        }

        [Fact]
        public void CurrentPatient_CannotClose_WhileProtectedOrAStakeholderObjects()
        {
            var manager = CreatePatientManager();
            manager.OpenPatientModel(StorePatient("Anna", "Berg").Guid);
            var objections = new List<QueryObjection>();
            manager.AttachPatientClosingStakeholder(ProxyFake<IClosable>.Create(("CanCloseQuery", _ => objections.ToList())));

            using (manager.EnterPatientCloseProtection("saving media"))
            {
                Assert.False(manager.CanClosePatientModel());
            }

            Assert.True(manager.CanClosePatientModel());
            objections.Add(new QueryObjection("patient is being edited"));
            Assert.False(manager.CanClosePatientModel());
        }

        [Fact]
        public void CreateOrUpdate_CreatesFromImportInfo_ThenWritesOnlyTheEditedValues()
        {
            var manager = CreatePatientManager();
            var saved = new List<IPatientModel>();
            _eventAggregator.GetEvent<PatientSavedEvent>().Subscribe(saved.Add, true);

            var newEdit = manager.GetOrCreateFromImportInfo(new PatientImportInfo(" Anna ", "Berg", BirthDate) { CardId = " " });
            var created = manager.CreateOrUpdate(newEdit);

            var stored = _patients.Stored.Single(p => p.Guid == created.Guid);
            Assert.NotEqual(0, stored.Key);
            Assert.Equal("Anna", stored.FirstName);
            Assert.Null(stored.CardId);
            Assert.Same(created, Assert.Single(saved));

            // Another station changes the birthplace while the last name is edited here.
            var edit = manager.GetOrCreateFromImportInfo(new PatientImportInfo("Anna", "Berg", BirthDate));
            stored.Birthplace = "Bergen";
            edit.LastName.Set("Berg-Lund");
            var updated = manager.CreateOrUpdate(edit);

            Assert.Equal(created.Guid, updated.Guid);
            Assert.Equal("Berg-Lund", _patients.GetByGuid(created.Guid).LastName);
            Assert.Equal("Bergen", _patients.GetByGuid(created.Guid).Birthplace);
            Assert.Single(_patients.Stored);
        }

        [Fact]
        public void CreateOrUpdate_RefusesAPatientWithoutBirthDate()
        {
            var manager = CreatePatientManager();
            var edit = manager.GetOrCreateFromImportInfo(new PatientImportInfo("Anna", "Berg", null));

            Assert.Throws<InvalidOperationException>(() => manager.CreateOrUpdate(edit));
            Assert.Empty(_patients.Stored);
        }

        [Fact]
        public void TryFindExistingPatient_ReturnsTheOneMatch_IgnoringCaseAndBlanks()
        {
            var stored = StorePatient("Anna", "Berg", "C-1");
            StorePatient("Anna", "Borg");

            var found = CreatePatientManager().TryFindExistingPatient(new PatientImportInfo("anna ", "BERG", BirthDate.AddHours(9)) { CardId = "c-1" }, out var isExcluded);

            Assert.Equal(stored.Guid, found.Guid);
            Assert.False(isExcluded);
        }

        [Fact]
        public void TryFindExistingPatient_ExcludesADeletedMatch()
        {
            var stored = StorePatient("Anna", "Berg", isDeleted: true);

            var found = CreatePatientManager().TryFindExistingPatient(new PatientImportInfo("Anna", "Berg", BirthDate), out var isExcluded);

            Assert.Equal(stored.Guid, found.Guid);
            Assert.True(isExcluded);
        }

        [Fact]
        public void TryFindExistingPatient_ReturnsNone_ForAmbiguousOrOtherCardIdMatches()
        {
            var manager = CreatePatientManager();
            StorePatient("Anna", "Berg", "C-1");

            Assert.Null(manager.TryFindExistingPatient(new PatientImportInfo("Anna", "Berg", BirthDate) { CardId = "C-2" }, out var isOtherCardExcluded));
            Assert.True(isOtherCardExcluded);

            StorePatient("Anna", "Berg");
            Assert.Null(manager.TryFindExistingPatient(new PatientImportInfo("Anna", "Berg", BirthDate), out var isAmbiguousExcluded));
            Assert.True(isAmbiguousExcluded);

            Assert.Null(manager.TryFindExistingPatient(new PatientImportInfo("Otto", "Berg", BirthDate), out var isUnknownExcluded));
            Assert.False(isUnknownExcluded);
        }

        [Fact]
        public void Order_IsCreatedQueued_ThenItsStateIsStoredAndPublished()
        {
            var patient = CreatePatientManager().GetPatientModel(StorePatient("Anna", "Berg").Key);
            var manager = CreateOrderManager();
            var events = new List<OrderEventData>();
            _eventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(events.Add, true);

            var order = manager.CreateOrderModel(patient, new Descriptor("IntraoralXRay"), OrderExecutionMode.Queue);
            order.ClassicRegions = new[] { "36", "37", "36" };
            manager.SaveOrder(order);

            Assert.Equal(OrderState.Scheduled, order.State);
            Assert.NotEqual(0, ((IAccessOrderModelKey)order).Key);
            Assert.Equal(order.Guid, Assert.Single(manager.GetOrdersForFrontend()).Guid);
            var stored = _orders.GetByGuid(order.Guid);
            Assert.Equal(patient.Key, stored.PatientId);
            Assert.Equal("IntraoralXRay", stored.OrderMediaType.LogicalName);
            Assert.Equal("36,37", stored.AnatomicRegions);

            manager.SetOrderState(order, OrderState.InProgress);

            Assert.Equal(OrderState.InProgress, _orders.GetByGuid(order.Guid).State);
            Assert.Equal(OrderState.InProgress, manager.GetOrderModel(order.Guid).State);
            Assert.Empty(manager.GetOrdersForFrontend());
            Assert.Equal(new List<OrderState> { OrderState.Scheduled, OrderState.InProgress }, events.Select(e => e.NewState).ToList());
        }

        [Fact]
        public void TryDeleteOrder_KeepsAnOrderWithMedia()
        {
            var patient = CreatePatientManager().GetPatientModel(StorePatient("Anna", "Berg").Key);
            var manager = CreateOrderManager();
            var withMedia = manager.CreateOrderModel(patient, new Descriptor("Pano"));
            var withoutMedia = manager.CreateOrderModel(patient, new Descriptor("Pano"));
            manager.SaveOrder(withMedia);
            manager.SaveOrder(withoutMedia);
            var mediumGuid = Guid.NewGuid();
            _orderKeysOfMedia[mediumGuid] = ((IAccessOrderModelKey)withMedia).Key;

            Assert.False(manager.TryDeleteOrder(withMedia));
            Assert.True(manager.TryDeleteOrder(withoutMedia));

            Assert.Equal(withMedia.Guid, manager.TryGetOrderModelFromMediaGuid(mediumGuid).Guid);
            Assert.Null(_orders.GetByGuid(withoutMedia.Guid));
        }

        private sealed class Descriptor : IMediaBaseDescriptorModel
        {
            public Descriptor(string logicalName) => LogicalName = logicalName;
            public string LogicalName { get; }
            public MediaCategory Category => default(MediaCategory);
            public MediaClassification Classification => default(MediaClassification);
            public bool IsXRay => true;
            public bool IsDisplayable => true;
            public string ClassicTakeType => null;
            public string DefaultAnatomicRegions => null;
            public IReadOnlyDictionary<string, MediaDescriptorLocalization> DescriptorLocalizations { get; } = new Dictionary<string, MediaDescriptorLocalization>();
            public void AddOrUpdateCulture(MediaDescriptorLocalization localization) => throw new NotSupportedException();
        }

        /// <summary>Matches the query entries (property name equal to value) of the records kept.</summary>
        private static IList<T> Search<T>(IEnumerable<T> records, QueryList query, int pageSize, int pageIndex, bool includeDeleted) where T : DtoStandardBase
        {
            var matches = records.Where(record => (includeDeleted || !record.IsDeleted)
                                                  && query.QueryElements.All(element => Equals(typeof(T).GetProperty(element.Key).GetValue(record), element.Value)));
            return (pageSize > 0 ? matches.Skip(pageSize * pageIndex).Take(pageSize) : matches).ToList();
        }

        private sealed class FakePatientDataService : IPatientDataService
        {
            public List<PatientDto> Stored { get; } = new List<PatientDto>();

            public PatientDto GetByKey(int key) => Stored.FirstOrDefault(p => p.Key == key)?.Clone();

            public PatientDto GetByGuid(Guid guid) => Stored.FirstOrDefault(p => p.Guid == guid)?.Clone();

            public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false) =>
                Search(Stored, query, pageSize, pageIndex, includeDeleted).Select(p => p.Clone()).ToList();

            public int PostPatientQueryCount(QueryList query) => Search(Stored, query, 0, 0, true).Count;

            public PatientDto Save(PatientDto patient)
            {
                var copy = patient.Clone();
                Stored.RemoveAll(p => p.Guid == copy.Guid);
                if (copy.Key == 0)
                {
                    copy.Key = Stored.Count == 0 ? 1 : Stored.Max(p => p.Key) + 1;
                }

                Stored.Add(copy);
                return copy.Clone();
            }

            public void Delete(int key) => Stored.RemoveAll(p => p.Key == key);
        }

        /// <summary>Stores copies and, like the service, does not hand the key back.</summary>
        private sealed class FakeOrderDataService : IOrderDataService
        {
            private readonly List<OrderDto> _stored = new List<OrderDto>();

            public OrderDto GetByKey(int key) => Copy(_stored.FirstOrDefault(o => o.Key == key));

            public OrderDto GetByGuid(Guid guid) => Copy(_stored.FirstOrDefault(o => o.Guid == guid));

            public IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted) =>
                Search(_stored, query, pageSize, pageIndex, includeDeleted).Select(Copy).ToList();

            public void Save(OrderDto order)
            {
                var copy = Copy(order);
                var existing = _stored.FirstOrDefault(o => o.Guid == order.Guid);
                copy.Key = existing?.Key ?? _stored.Count + 1;
                _stored.Remove(existing);
                _stored.Add(copy);
            }

            public void Delete(int key) => _stored.RemoveAll(o => o.Key == key);

            private static OrderDto Copy(OrderDto order) => order == null ? null : (OrderDto)typeof(object)
                .GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(order, null);
        }
    }
}
