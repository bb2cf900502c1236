/*
 * Pairs one viewset renderer with one viewset DTO behind the generic IRenderer interface, so each
 * render call produces a bitmap of that single viewset.
 */
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools;

namespace Evvovik.Exposure.Common.Viewsets
{
    /// <summary>
    /// Simple <see cref="IRenderer"/> implementation for <see cref="IViewsetRenderer"/>.
    /// </summary>
    internal partial class ViewsetRendererAdapter : IRenderer
    {
        private readonly IViewsetRenderer _viewsetRenderer;
        private readonly ViewsetDto _viewsetDto;

        /// <summary>
        /// The rendering call goes through StaThreadHelper.StaInvoke. Only the width of limitSize
        /// reaches the viewset renderer; the height is not used.
        /// </summary>
        public BitmapSource Render(System.Windows.Size limitSize)
        {
            return StaThreadHelper.StaInvoke(() =>
                _viewsetRenderer.Render(_viewsetDto,
                    limitSize.Width));
        }

        public void Dispose()
        {

        }
    }
}
