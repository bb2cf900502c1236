using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The media manager and the viewset query service over in-memory media and order records. (Media
    /// models can't be made under Mono: their interface carries a WPF preview image.)
    /// </summary>
    public class MediaManagerTests
    {
        /// <summary>
        /// In-memory records behind the data service fakes.
        /// </summary>
        private readonly List<MediaBaseDto> _media = new List<MediaBaseDto>();
        private readonly List<OrderDto> _orders = new List<OrderDto>();
        private readonly Dictionary<int, IPatientModel> _patients = new Dictionary<int, IPatientModel>();
        private readonly MediaManager _manager;
        private readonly ViewsetQueryService _viewsetQueryService;

        public MediaManagerTests()
        {
            _patients[7] = Patient(7);
            _patients[8] = Patient(8);

            // Every read hands out a copy: changes the test makes to a stored record after adding
            // it are seen, while changes made through a returned object are not stored.
            var mediaData = ProxyFake<IMediaBaseDataService>.Create(
                ("GetByGuid", args => Copy(_media.FirstOrDefault(dto => dto.Guid == (Guid)args[0]))),
                ("GetByKey", args => Copy(_media.FirstOrDefault(dto => dto.Key == (int)args[0]))),
                ("SearchMediaBaseDtos", args => (IList<MediaBaseDto>)Search((QueryList)args[0]).Skip((int)args[1] * (int)args[2]).Take((int)args[1]).ToList()),
                ("DoesMediumExist", args => Search((QueryList)args[0]).Any()),
                ("GetGuids", args => Search((QueryList)args[0]).Select(dto => dto.Guid).ToList()),
                ("SearchMediaByOrderIds", args => (IList<MediaBaseDto>)_media.Where(dto => dto.OrderId.HasValue && ((IList<int>)args[0]).Contains(dto.OrderId.Value)).Select(Copy).ToList()));
            // Orders are handed out as stored, not copied.
            var orderData = ProxyFake<IOrderDataService>.Create(
                ("GetByKey", args => _orders.FirstOrDefault(order => order.Key == (int)args[0])),
                ("GetByGuid", args => _orders.FirstOrDefault(order => order.Guid == (Guid)args[0])),
                ("SearchOrders", args => (IList<OrderDto>)_orders.Where(order => Matches(order, (QueryList)args[0])).ToList()));
            var logger = ProxyFake<ILoggerService>.Create(("GetLogger", _ => ProxyFake<ILogger>.Create()));

            // The query service reaches the manager through the lambda because _manager is only
            // assigned on the next line; the two refer to each other.
            _viewsetQueryService = new ViewsetQueryService(mediaData, () => orderData, () => ProxyFake<IViewsetDataService>.Create(), () => _manager);
            _manager = new MediaManager(mediaData, () => null, () => null, () => orderData, () => _viewsetQueryService, logger);
        }

        [Fact]
        public void DuplicateChecks_FindStoredMediaByGuidKeyAndTheLiveMediaOfThePatientByImportHash()
        {
            var scan = AddMedium("Scan", MediaCategory.Scan, null, patientKey: 7);
            var image = AddMedium("XRay2D.Intraoral", MediaCategory.RasterImage, scan);
            var deleted = AddMedium("Scan", MediaCategory.Scan, null, patientKey: 7);
            deleted.IsDeleted = true;

            Assert.True(_manager.DoesMediumExist(image.Guid));
            // Existence by Guid also counts deleted media.
            Assert.True(_manager.DoesMediumExist(deleted.Guid));
            Assert.True(_manager.DoesMediumExist(image.Key));
            Assert.False(_manager.DoesMediumExist(Guid.NewGuid()));
            Assert.False(_manager.DoesMediumExist(999));

            Assert.True(_manager.PatientHasMedia(_patients[7], image.ImportHash));
            Assert.False(_manager.PatientHasMedia(_patients[8], image.ImportHash));
            // Duplicate detection by import hash skips deleted media, belongs to the given patient
            // only, and finds nothing for a null hash.
            Assert.False(_manager.PatientHasMedia(_patients[7], deleted.ImportHash));
            Assert.False(_manager.PatientHasMedia(_patients[7], null));

            // The lookup's order is not fixed, so it is sorted first; the unknown key 999 is
            // dropped rather than failing.
            Assert.Equal(new[] { scan.Guid, image.Guid }, _manager.GetGuidsByKeys(new[] { image.Key, scan.Key, 999 }).OrderBy(guid => guid == scan.Guid ? 0 : 1));
            Assert.Empty(_manager.GetGuidsByKeys(new int[0]));
        }

        [Fact]
        public void GetMediaModel_OfAMediumNotStoredOrWithoutDescriptor_Throws()
        {
            var withoutDescriptor = AddMedium("Scan", MediaCategory.Scan, null, patientKey: 7);
            // Set after adding; it takes effect because reads copy the stored record.
            withoutDescriptor.Descriptor = null;

            Assert.Throws<MissingMbmException>(() => _manager.GetMediaModel<IMediaBaseModel>(Guid.NewGuid()));
            Assert.Throws<MissingMbmException>(() => _manager.GetMediaModel<IMediaBaseModel>(999));
            Assert.Throws<MissingMbmException>(() => _manager.GetMediaModel<IMediaBaseModel>(withoutDescriptor.Guid));
            // An unknown order id gives null, while the model lookups above throw.
            Assert.Null(_manager.TryGetMediaByOrderId(12345));
        }

        [Fact]
        public void Viewset_IsFoundFromAnyNodeOfItsImageTrees_AndFromItsScan()
        {
            var viewset = AddViewset(patientKey: 7);
            var single = AddMedium("Scan", MediaCategory.Scan, null, patientKey: 7, orderId: AddOrder(null).Key);
            var singleImage = AddMedium("XRay2D.Intraoral", MediaCategory.RasterImage, single);

            // The viewset scan and the roots of its two image trees, in that order; images below
            // the roots are not listed.
            var expected = new[] { viewset.Scan.Guid, viewset.FirstImageRoot.Guid, viewset.SecondImageRoot.Guid };
            Assert.Equal(expected, _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(viewset.FirstImage.Guid));
            Assert.Equal(expected, _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(viewset.SecondImageRoot.Guid));
            Assert.Equal(expected, _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(viewset.Scan.Guid));
            // A scan whose order has no parent is not part of a viewset: the result is empty
            // rather than an error.
            Assert.Empty(_viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(singleImage.Guid));
            Assert.Throws<MissingMbmException>(() => _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(Guid.NewGuid()));
        }

        [Fact]
        public void MediaWorkspaceManager_KeepsOnePrototypePerTypeName()
        {
            var workspaceManager = new MediaWorkspaceManager(ProxyFake<ILoggerService>.Create(("GetLogger", _ => ProxyFake<ILogger>.Create())));
            var lightDesk = Prototype("LightDesk");
            var firstCompare = Prototype("CompareDesk");
            var secondCompare = Prototype("CompareDesk");

            workspaceManager.RegisterPrototype(lightDesk);
            workspaceManager.RegisterPrototype(firstCompare);
            // A second prototype with the same type name replaces the first in place, and
            // registering one again keeps its position: 2 entries, LightDesk first.
            workspaceManager.RegisterPrototype(secondCompare);
            workspaceManager.RegisterPrototype(lightDesk);

            var catalog = workspaceManager.MediaWorkspaceCatalog.ToList();
            Assert.Equal(2, catalog.Count);
            Assert.Same(lightDesk, catalog[0]);
            Assert.Same(secondCompare, catalog[1]);
        }

        private sealed class ViewsetRecords
        {
            public MediaBaseDto Scan;
            public MediaBaseDto FirstImageRoot;
            public MediaBaseDto FirstImage;
            public MediaBaseDto SecondImageRoot;
        }

        /// <summary>A viewset scan of a viewset order, with two image trees of orders that continue it.</summary>
        private ViewsetRecords AddViewset(int patientKey)
        {
            // The viewset order has no parent; each image tree's order names it as parent, which
            // is what links the trees to the scan.
            var viewsetOrder = AddOrder(null);
            var records = new ViewsetRecords { Scan = AddMedium("Viewset.XRay2D.Intraoral", MediaCategory.Scan, null, patientKey, viewsetOrder.Key) };
            records.FirstImageRoot = AddMedium("Scan", MediaCategory.Scan, null, patientKey, AddOrder(viewsetOrder.Guid).Key);
            records.FirstImage = AddMedium("XRay2D.Intraoral", MediaCategory.RasterImage, records.FirstImageRoot);
            records.SecondImageRoot = AddMedium("Scan", MediaCategory.Scan, null, patientKey, AddOrder(viewsetOrder.Guid).Key);
            AddMedium("XRay2D.Intraoral", MediaCategory.RasterImage, records.SecondImageRoot);
            return records;
        }

        private OrderDto AddOrder(Guid? parent)
        {
            // Order keys start at 100 and media keys at 1, so the two key ranges don't overlap in
            // these tests.
            var order = new OrderDto { Key = _orders.Count + 100, Guid = Guid.NewGuid(), Parent = parent };
            _orders.Add(order);
            return order;
        }

        private MediaBaseDto AddMedium(string logicalName, MediaCategory category, MediaBaseDto parent, int? patientKey = null, int? orderId = null)
        {
            var guid = Guid.NewGuid();
            // A child shares its parent's root node and, unless given one, its patient; each
            // medium gets an import hash of its own.
            var medium = new MediaBaseDto
            {
                Key = _media.Count + 1,
                Guid = guid,
                Descriptor = new MediaBaseDescriptorDto { LogicalName = logicalName, Category = category },
                RootNode = parent == null ? guid : parent.RootNode,
                Parent = parent?.Guid,
                PatientKey = patientKey ?? parent?.PatientKey,
                OrderId = orderId,
                ImportHash = "hash-" + guid,
            };
            _media.Add(medium);
            return medium;
        }

        private IEnumerable<MediaBaseDto> Search(QueryList query)
        {
            return _media.Where(dto => Matches(dto, query)).Select(Copy);
        }

        /// <summary>
        /// Each query key must name a public property of the record, or the property lookup yields
        /// null and the call throws; any operator other than InList compares for equality.
        /// </summary>
        private static bool Matches(object record, QueryList query)
        {
            return query.QueryElements.All(element =>
            {
                var value = record.GetType().GetProperty(element.Key).GetValue(record);
                return element.Operator == QueryOperator.InList
                    ? ((IEnumerable)element.Value).Cast<object>().Contains(value)
                    : Equals(value, element.Value);
            });
        }

        /// <summary>
        /// A shallow copy of every writable public property; the descriptor object is shared with
        /// the stored record, and null passes through.
        /// </summary>
        private static MediaBaseDto Copy(MediaBaseDto medium)
        {
            if (medium == null)
            {
                return null;
            }

            var copy = new MediaBaseDto();
            foreach (var property in typeof(MediaBaseDto).GetProperties().Where(property => property.CanWrite))
            {
                property.SetValue(copy, property.GetValue(medium));
            }
            return copy;
        }

        private static IPatientModel Patient(int key)
        {
            var guid = Guid.NewGuid();
            // The Guid is fixed per patient, so every read of the fake returns the same value.
            return ProxyFake<IPatientModel>.Create(("get_Key", _ => key), ("get_Guid", _ => guid));
        }

        private static IMediaWorkspacePrototype Prototype(string logicalTypeName)
        {
            return ProxyFake<IMediaWorkspacePrototype>.Create(("get_LogicalTypeName", _ => logicalTypeName));
        }
    }
}
