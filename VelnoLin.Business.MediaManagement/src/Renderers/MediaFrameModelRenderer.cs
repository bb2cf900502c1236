// Stand-in for the 3D renderer's frame rendering (the renderer is not rebuilt here): draws the
// frame's medium as the frame shows it, without its overlays, through the drawing of
// MediaBaseModelRenderer.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// Renders a frame: a raster image frame's pixels with the frame's filters, brightness, contrast,
    /// gamma, inversion and pseudo colors, turned by the frame's turn and mirrored as the image is;
    /// any other frame's medium as <see cref="MediaBaseModelRenderer"/> draws it. The picture is
    /// fitted into the asked size; the resolution is the result's dots per inch from the image's
    /// pixel spacing (the bitmap's dpi when the image has none).
    /// </summary>
    public class MediaFrameModelRenderer : MediaBaseModelRenderer, IMediaFrameModelRenderer, IFrameworkElementRenderer
    {
        private const double MillimetresPerInch = 25.4;

        private readonly IMediaFrameModel _mediaFrame;
        private readonly OwsRasterImageSoftwareRenderer _softwareRenderer;

        public MediaFrameModelRenderer(IMediaFrameModel mediaFrame, OwsRasterImageSoftwareRenderer softwareRenderer)
            : base(mediaFrame?.MediaRoot)
        {
            _mediaFrame = mediaFrame;
            _softwareRenderer = softwareRenderer ?? throw new ArgumentNullException(nameof(softwareRenderer));
        }

        public BitmapSource Render(Size desiredSize, VisualScaling overlayScaling, double? targetDpi, out double resolution)
        {
            double dpi = targetDpi ?? 96;
            var bitmap = Render(desiredSize, dpi, out double scale);
            double? pixelSpacing = (_mediaFrame.MediaRoot as IRasterImageModel)?.GetDefaultSourceInstance()?.RasterImage?.Header.PhysicalPixelSizeX;
            resolution = pixelSpacing > 0 ? MillimetresPerInch * scale / pixelSpacing.Value : dpi;
            return bitmap;
        }

        public BitmapSource Render(Size size, bool minimizeMemory)
        {
            return Render(size);
        }

        protected override BitmapSource GetSourceImage(IMediaBaseModel mediaModel, out double rotation, out AxisAligned2DMirroring mirroring)
        {
            if (!(_mediaFrame is IMediaFrameRasterImageModel frame) || frame.RasterImage?.GetDefaultSourceInstance()?.RasterImage == null)
            {
                return base.GetSourceImage(mediaModel, out rotation, out mirroring);
            }

            rotation = frame.FrameRotation;
            mirroring = frame.RasterImage.Mirroring;
            var activeFilters = frame.Filters.Where(element => element.IsActive).Select(element => element.Filter).ToList();
            return _softwareRenderer.Render(frame.RasterImage, false, false, frame.Brightness, frame.Contrast, frame.Gamma,
                frame.ApplyInversion, frame.ApplyPseudoColors, activeFilters, null).ToBitmapSource();
        }
    }
}
