using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.MediaManagement.Viewset
{
    /// <summary>
    /// Finds viewsets and their templates in the stored records. A viewset is a viewset scan (a scan
    /// with a "Viewset." descriptor) stored for the viewset's order; the images of the viewset are the
    /// media trees whose orders name the viewset's order as their parent.
    /// </summary>
    public class ViewsetQueryService : IViewsetQueryService
    {
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly Func<IOrderDataService> _orderDataService;
        private readonly Func<IViewsetDataService> _viewsetDataService;
        private readonly Func<IMediaManager> _mediaManager;

        public ViewsetQueryService(IMediaBaseDataService mediaBaseDataService, Func<IOrderDataService> orderDataService,
            Func<IViewsetDataService> viewsetDataService, Func<IMediaManager> mediaManager)
        {
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _orderDataService = orderDataService ?? throw new ArgumentNullException(nameof(orderDataService));
            _viewsetDataService = viewsetDataService ?? throw new ArgumentNullException(nameof(viewsetDataService));
            _mediaManager = mediaManager ?? throw new ArgumentNullException(nameof(mediaManager));
        }

        /// <summary>
        /// The viewset scan stored for the (viewset) order, deleted or not; null without order or scan.
        /// </summary>
        public IScanModel TryGetViewsetScanModel(IOrderModel orderModel)
        {
            if (orderModel == null)
            {
                return null;
            }

            var orderKey = MediaBaseRecords.OrderKeyOf(orderModel, _orderDataService());
            if (!orderKey.HasValue)
            {
                return null;
            }

            var scan = TryGetViewsetScanOfOrder(orderKey.Value);
            return scan == null ? null : _mediaManager().GetMediaModel<IScanModel>(scan.Guid);
        }

        /// <summary>The template made for the viewset descriptor of that logical name, or null.</summary>
        public ViewsetTemplateDto TryGetViewsetTemplateWithLogicalName(string logicalName)
        {
            if (string.IsNullOrWhiteSpace(logicalName))
            {
                return null;
            }

            return GetAllViewsetTemplates().FirstOrDefault(template =>
                string.Equals(template.AssociatedMediaDescriptorName?.Trim(), logicalName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<ViewsetTemplateDto> GetAllViewsetTemplates()
        {
            var templates = _viewsetDataService().GetTemplateConfiguration()?.Templates;
            return templates?.Where(template => template != null).ToList() ?? new List<ViewsetTemplateDto>();
        }

        public IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(IMediaBaseModel viewsetMedium)
        {
            if (viewsetMedium == null)
            {
                throw new ArgumentNullException(nameof(viewsetMedium));
            }

            return GetAllScanModelAndImageGuidsFromViewset(viewsetMedium.Guid);
        }

        /// <summary>
        /// The guid of the viewset scan of the medium's viewset followed by the guids of the roots of the
        /// viewset's image trees; empty when the medium (or its tree) belongs to no viewset. Throws a
        /// <see cref="MissingMbmException"/> when no medium of that guid is stored.
        /// </summary>
        public IEnumerable<Guid> GetAllScanModelAndImageGuidsFromViewset(Guid viewsetMediumGuid)
        {
            var scan = TryFindViewsetScan(GetStoredMedium(viewsetMediumGuid));
            if (scan == null)
            {
                return new List<Guid>();
            }

            var result = new List<Guid> { scan.Guid };
            result.AddRange(GetImageRootGuids(scan).Where(guid => !result.Contains(guid)));
            return result;
        }

        /// <summary>The viewset scans the media belong to (a viewset scan belongs to itself), each once.</summary>
        public IList<IScanModel> FindViewsetScanModels(IEnumerable<IMediaBaseModel> media)
        {
            if (media == null)
            {
                throw new ArgumentNullException(nameof(media));
            }

            var scanGuids = new List<Guid>();
            foreach (var medium in media.Where(medium => medium != null))
            {
                var scan = TryFindViewsetScan(_mediaBaseDataService.GetByGuid(medium.Guid));
                if (scan != null && !scanGuids.Contains(scan.Guid))
                {
                    scanGuids.Add(scan.Guid);
                }
            }

            return scanGuids.Select(guid => _mediaManager().GetMediaModel<IScanModel>(guid)).ToList();
        }

        /// <summary>True when the medium is a viewset scan or belongs to the images of a viewset.</summary>
        public bool IsMediaPartOfViewset(IMediaBaseModel medium)
        {
            return medium != null && TryFindViewsetScan(_mediaBaseDataService.GetByGuid(medium.Guid)) != null;
        }

        private MediaBaseDto GetStoredMedium(Guid guid)
        {
            if (guid == Guid.Empty)
            {
                throw new OwsInvalidArgumentException("No medium can be looked up by the empty guid.");
            }

            return _mediaBaseDataService.GetByGuid(guid) ?? throw new MissingMbmException($"There is no medium stored with Guid '{guid}'.");
        }

        /// <summary>
        /// The viewset scan of the medium: the medium itself if it is one, else the viewset scan of the
        /// parent of the order of the medium's tree (the order of the medium or of the nearest node above
        /// it that has one).
        /// </summary>
        private MediaBaseDto TryFindViewsetScan(MediaBaseDto medium)
        {
            if (medium == null)
            {
                return null;
            }

            if (MediaBaseRecords.IsViewsetScan(medium))
            {
                return medium;
            }

            var orderId = TryGetOrderIdFromTree(medium);
            if (!orderId.HasValue)
            {
                return null;
            }

            var order = _orderDataService().GetByKey(orderId.Value);
            if (order?.Parent == null)
            {
                return null;
            }

            var viewsetOrder = _orderDataService().GetByGuid(order.Parent.Value);
            return viewsetOrder == null ? null : TryGetViewsetScanOfOrder(viewsetOrder.Key);
        }

        private int? TryGetOrderIdFromTree(MediaBaseDto medium)
        {
            var visited = new HashSet<Guid>();
            var current = medium;
            while (current != null && visited.Add(current.Guid))
            {
                if (current.OrderId.HasValue)
                {
                    return current.OrderId;
                }

                if (MediaBaseRecords.IsRoot(current))
                {
                    return null;
                }

                current = _mediaBaseDataService.GetByGuid(current.Parent.Value);
            }

            return null;
        }

        private MediaBaseDto TryGetViewsetScanOfOrder(int orderKey)
        {
            return MediaBaseRecords.MediaOfOrder(_mediaBaseDataService, orderKey).FirstOrDefault(MediaBaseRecords.IsViewsetScan);
        }

        /// <summary>The roots of the media trees acquired for the orders that continue the viewset's order.</summary>
        private IEnumerable<Guid> GetImageRootGuids(MediaBaseDto scan)
        {
            if (!scan.OrderId.HasValue)
            {
                return Enumerable.Empty<Guid>();
            }

            var viewsetOrder = _orderDataService().GetByKey(scan.OrderId.Value);
            if (viewsetOrder == null)
            {
                return Enumerable.Empty<Guid>();
            }

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(OrderDto.Parent), viewsetOrder.Guid, QueryOperator.Equal);
            var imageOrderKeys = (_orderDataService().SearchOrders(query, 0, 0, true) ?? new List<OrderDto>())
                .Select(order => order.Key)
                .Distinct()
                .ToList();
            if (!imageOrderKeys.Any())
            {
                return Enumerable.Empty<Guid>();
            }

            return (_mediaBaseDataService.SearchMediaByOrderIds(imageOrderKeys) ?? new List<MediaBaseDto>())
                .Where(dto => dto.Guid != scan.Guid)
                .OrderBy(dto => dto.Key)
                .Select(MediaBaseRecords.RootGuidOf)
                .Distinct()
                .ToList();
        }
    }
}
