using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement;

namespace Evvovik.Api.Planning.V4.Internal.Export.ImageExport
{
    /// <summary>
    /// Offers the views of the open planning workspaces of the current media session to the image export: each
    /// workspace's view (the extension's screen) is one exportable view, rendered as it is laid out.
    /// </summary>
    internal class WrappingImageExportProvider : IImageViewExportProvider
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        public WrappingImageExportProvider(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
        }

        /// <summary>
        /// Each open wrapping workspace gives one entry, keyed by its guid; the first medium (null
        /// if there is none) and its logical name describe it, and the title is passed twice.
        /// ToList takes a snapshot of the workspaces open at the time of the call.
        /// </summary>
        public IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo =>
            OpenWorkspaces().Select(workspace => new ExportableImageViewInfo(workspace.Guid, workspace.Media.FirstOrDefault(),
                    workspace.Media.FirstOrDefault()?.MediaDescriptor?.LogicalName, null, workspace.LogicalTypeName, workspace.Title,
                    workspace.Title, this))
                .ToList();

        public BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size desiredSize, VisualScaling overlayScalingFactor, out double? resolution)
        {
            // No resolution is ever reported.
            resolution = null;
            // The guid is looked up again at render time. A workspace closed since listing, or one
            // without a view, gives null.
            var view = OpenWorkspaces().FirstOrDefault(workspace => workspace.Guid == viewInfo.ViewId)?.TryGetWorkspaceView();
            if (view == null || desiredSize.Width < 1 || desiredSize.Height < 1)
            {
                return null;
            }

            // The view is drawn scaled into the desired size, keeping its aspect ratio.
            var viewSize = view.RenderSize;
            // Min fits the whole view into the desired size: an 800x600 view into 400x400 gives
            // scale 0.5 and a 400x300 bitmap. A view with no size yet is drawn unscaled.
            var scale = viewSize.Width > 0 && viewSize.Height > 0
                ? System.Math.Min(desiredSize.Width / viewSize.Width, desiredSize.Height / viewSize.Height)
                : 1.0;
            // Rounded, and never below one pixel, because the bitmap needs a positive size.
            var width = (int)System.Math.Max(1, System.Math.Round(viewSize.Width * scale));
            var height = (int)System.Math.Max(1, System.Math.Round(viewSize.Height * scale));
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.PushTransform(new ScaleTransform(scale, scale));
                context.DrawRectangle(new VisualBrush(view), null, new Rect(viewSize));
            }

            // At 96 DPI one bitmap pixel is one device-independent unit, so the scaled size is the
            // pixel size. Freezing makes the bitmap usable from other threads.
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private IEnumerable<WrappingWorkspaceModel> OpenWorkspaces() =>
            _mediaSessionManager.CurrentMediaSession?.OpenMediaWorkspaces.OfType<WrappingWorkspaceModel>() ?? Enumerable.Empty<WrappingWorkspaceModel>();
    }
}
