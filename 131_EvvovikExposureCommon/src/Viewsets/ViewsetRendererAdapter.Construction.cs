using VelnoLin.Data.Dto.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Exposure.Common.Viewsets
{
    internal partial class ViewsetRendererAdapter
    {
        /// <summary>
        /// Renders <paramref name="viewsetDto"/> with <paramref name="viewsetRenderer"/>.
        /// </summary>
        public ViewsetRendererAdapter(IViewsetRenderer viewsetRenderer, ViewsetDto viewsetDto)
        {
            _viewsetRenderer = viewsetRenderer;
            _viewsetDto = viewsetDto;
        }
    }
}
