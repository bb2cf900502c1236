using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Business.MediaManagement.Viewset
{
    /// <summary>
    /// Reads and writes the viewset data of viewset scans. The data is kept in the external metadata
    /// namespace "Viewset", for the scan (target type <see cref="IScanModel"/>) as a <see cref="ViewsetDto"/>.
    /// </summary>
    public class ViewsetRepository : IViewsetRepository
    {
        /// <summary>The metadata namespace the viewset data is stored in.</summary>
        public const string ViewsetNamespaceName = "Viewset";

        private readonly Func<INamespaceLocator> _namespaceLocator;
        private readonly Func<IViewsetQueryService> _viewsetQueryService;
        private readonly Func<IMediaSummaryGateway> _mediaSummaryGateway;
        private readonly Func<IMediaSummaryContainerBuilder> _containerBuilder;

        public ViewsetRepository(Func<INamespaceLocator> namespaceLocator, Func<IViewsetQueryService> viewsetQueryService,
            Func<IMediaSummaryGateway> mediaSummaryGateway, Func<IMediaSummaryContainerBuilder> containerBuilder)
        {
            _namespaceLocator = namespaceLocator ?? throw new ArgumentNullException(nameof(namespaceLocator));
            _viewsetQueryService = viewsetQueryService ?? throw new ArgumentNullException(nameof(viewsetQueryService));
            _mediaSummaryGateway = mediaSummaryGateway ?? throw new ArgumentNullException(nameof(mediaSummaryGateway));
            _containerBuilder = containerBuilder ?? throw new ArgumentNullException(nameof(containerBuilder));
        }

        /// <summary>The viewset data stored for the scan, or null when none is stored.</summary>
        public ViewsetDto LoadMetadata(Guid scanGuid)
        {
            return (ViewsetDto)ViewsetNamespace.TryLoadMetadataFor(scanGuid, typeof(IScanModel), typeof(ViewsetDto));
        }

        public ViewsetDto LoadMetadata(IScanModel scanModel)
        {
            if (scanModel == null)
            {
                throw new ArgumentNullException(nameof(scanModel));
            }

            return LoadMetadata(scanModel.Guid);
        }

        public void SaveMetadata(Guid scanGuid, ViewsetDto viewset)
        {
            if (viewset == null)
            {
                throw new ArgumentNullException(nameof(viewset));
            }

            ViewsetNamespace.StoreMetadataFor(viewset, typeof(IScanModel), scanGuid);
        }

        public void SaveMetadata(IScanModel scanModel, ViewsetDto viewset)
        {
            if (scanModel == null)
            {
                throw new ArgumentNullException(nameof(scanModel));
            }

            SaveMetadata(scanModel.Guid, viewset);
        }

        /// <summary>
        /// One container for each image the view boxes show, in the order of the view boxes; images that
        /// are no longer stored are left out.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> GetContainedMediaSummaries(ViewsetDto viewset)
        {
            var imageGuids = (viewset?.ViewBoxes ?? new List<ViewBoxDto>())
                .Where(viewBox => viewBox != null && viewBox.AssociatedImageGuid != Guid.Empty)
                .OrderBy(viewBox => viewBox.OrderPosition)
                .Select(viewBox => viewBox.AssociatedImageGuid)
                .Distinct()
                .ToList();
            if (!imageGuids.Any())
            {
                return new List<IMediaSummaryContainer>();
            }

            var containers = _containerBuilder().BuildContainer(_mediaSummaryGateway().GetSummarySet(imageGuids)).ToList();
            return imageGuids
                .Select(imageGuid => MediaSummaryContainerLookup.TryFindContainerOf(containers, imageGuid))
                .Where(container => container != null)
                .ToList();
        }

        /// <summary>The viewset data of the viewset scan; throws when none is stored for it.</summary>
        public ViewsetDto GetViewset(IScanModel scanModel)
        {
            if (scanModel == null)
            {
                throw new ArgumentNullException(nameof(scanModel));
            }

            return (ViewsetDto)ViewsetNamespace.LoadMetadataFor(scanModel.Guid, typeof(IScanModel), typeof(ViewsetDto));
        }

        /// <summary>
        /// The viewset data of the tree root: of the root itself when it is a viewset scan, else of the
        /// viewset it belongs to; null when it belongs to none or none is stored.
        /// </summary>
        public ViewsetDto LoadViewset(IMediaBaseModel rootModel)
        {
            if (rootModel == null)
            {
                throw new ArgumentNullException(nameof(rootModel));
            }

            if (rootModel is IScanModel scanModel && ViewsetHandlingSupporter.IsViewsetScan(scanModel))
            {
                return LoadMetadata(scanModel);
            }

            var viewsetScan = _viewsetQueryService().FindViewsetScanModels(new[] { rootModel }).FirstOrDefault();
            return viewsetScan == null ? null : LoadMetadata(viewsetScan);
        }

        private INamespace ViewsetNamespace =>
            _namespaceLocator().GetNamespaceFor(ViewsetNamespaceName)
            ?? throw new InvalidOperationException($"The metadata namespace '{ViewsetNamespaceName}' is not available.");
    }
}
