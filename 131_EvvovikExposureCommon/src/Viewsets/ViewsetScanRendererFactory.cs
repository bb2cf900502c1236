/*
 * Plugs viewset scans into the renderer factory contract. CanHandle selects the scans that
 * ViewsetHandlingSupporter reports as viewsets. CreateRenderer loads the scan's metadata from the
 * repository and wraps it, together with the shared viewset renderer, in a new
 * ViewsetRendererAdapter.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// Factory for <see cref="ViewsetRendererAdapter"/>.
    /// </summary>
    public sealed class ViewsetScanRendererFactory : IRendererFactory
    {
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IViewsetRenderer _viewsetRenderer;

        /// <summary>
        /// Initializes a new instance of <see cref="ViewsetScanRendererFactory"/>.
        /// </summary>
        /// <param name="viewsetRepository">Viewset repository instance.</param>
        /// <param name="viewsetRenderer">Viewset renderer instance.</param>
        public ViewsetScanRendererFactory(IViewsetRepository viewsetRepository, IViewsetRenderer viewsetRenderer)
        {
            _viewsetRepository = viewsetRepository;
            _viewsetRenderer = viewsetRenderer;
        }

        /// <inheritdoc/>
        public bool CanHandle(object context)
        {
            // The context is tested with a soft cast, so a context that is not an IScanModel
            // reaches IsViewsetScan as null.
            return ViewsetHandlingSupporter.IsViewsetScan(context as IScanModel);
        }

        /// <inheritdoc/>
        public IRenderer CreateRenderer(object context)
        {
            // Both casts are hard: a context that is not an IScanModel, or metadata that is not a
            // ViewsetDto, throws InvalidCastException. Each call invokes LoadMetadata and returns
            // a new adapter.
            return new ViewsetRendererAdapter(_viewsetRenderer, (ViewsetDto) _viewsetRepository.LoadMetadata((IScanModel) context));
        }

        /// <inheritdoc/>
        public Type GetRendererType(object context)
        {
            // The context is ignored, and the adapter type is returned in every case.
            return typeof(ViewsetRendererAdapter);
        }
    }
}
