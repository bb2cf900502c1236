using Evvovik.Sidexis.Business.Common.Reporting;
using System;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Exceptions;
using System.Windows.Media.Imaging;

namespace Evvovik.Business.Reporting
{
    /// <summary>
    /// Provides the bitmap of a media frame model.
    /// </summary>
    internal sealed class MediaFrameImageProvider : ImageProvider
    {
        /// <summary>
        /// Defines the image length threshold in DPI until which the overlays will be rendered downscaled.
        /// </summary>
        private const double OVERLAY_DOWNSCALING_IMAGE_LENGTH_THRESHOLD = 400d;

        /// <summary>
        /// Defines the amount of millimeter in on inch.
        /// </summary>
        private const double INCH_IN_MM = 25.4;

        /// <summary>
        /// The media frame.
        /// </summary>
        private readonly IMediaFrameModel _mediaFrame;

        /// <summary>
        /// The frame model renderer.
        /// </summary>
        private readonly IMediaFrameModelRenderer _frameRenderer;

        /// <summary>
        /// The target DPI.
        /// </summary>
        private readonly double _targetDpi;

        /// <summary>
        /// Denotes whether images should be rendered physically or stretched.
        /// </summary>
        private readonly bool _physicalSize;

        /// <summary>
        /// Delegate that calculates the image position inside the image reporting cell.
        /// </summary>
        private readonly Func<IMediaFrameModel, Size, Point> _positioningFunc;

        /// <summary>
        /// The default available size.
        /// </summary>
        private static readonly Size _defaultAvailableSize = new Size(1024d, 1024d);

        /// <summary>
        /// The DPI of the source of this image. If physical size is set to true, it will be used to calculate the output image size in the reporting cell with high accuracy.
        /// </summary>
        private readonly double _sourceDpi;

        private Size _availableSize = _defaultAvailableSize;

        private bool _isDisposed;

        public MediaFrameImageProvider(IMediaFrameModel mediaFrame, IMediaFrameModelRenderer renderer, double targetDpi, bool physicalSize, Func<IMediaFrameModel, Size, Point> positioningFunc, Func<double> sourceResolution)
        {
            Assertion.NotNull(mediaFrame, () => mediaFrame);
            Assertion.NotNull(renderer, () => renderer);
            Assertion.IsTrue(targetDpi > 0d, "targetDpi");
            Assertion.NotNull(positioningFunc, () => positioningFunc);

            _mediaFrame = mediaFrame;
            _frameRenderer = renderer;
            _targetDpi = targetDpi;
            _physicalSize = physicalSize;
            _positioningFunc = positioningFunc;
            // The source resolution is only needed for physical size, so it is only checked and
            // read in that case; otherwise the source DPI stays 0 and is never used.
            if (_physicalSize)
            {
                if (sourceResolution == null)
                {
                    throw new OwsInvalidArgumentException(
                        $"If {nameof(physicalSize)} is set to true the parameter {nameof(sourceResolution)} must not be null.",
                        nameof(sourceResolution));
                }
                // The source resolution is treated as millimetres per pixel, so 25.4 divided by it
                // gives pixels per inch; for example 0.1 mm per pixel gives 254 DPI.
                _sourceDpi = INCH_IN_MM / sourceResolution();
            }
        }

        public override bool Stretch
        {
            get { return (_physicalSize == false); }
        }

        public override BitmapSource Get(Size finalSize)
        {
            if (Stretch)
            {
                IsEnoughSpaceInXDirection = true;
                IsEnoughSpaceInYDirection = true;
            }
            else
            {
                // At physical size the image cannot shrink, so each flag is set from its own axis.
                // The layout clips a size that does not fit to the available size, so equal size
                // counts as not enough space.
                IsEnoughSpaceInXDirection = _availableSize.Width > finalSize.Width;
                IsEnoughSpaceInYDirection = _availableSize.Height > finalSize.Height;
            }
                

            // Sizes arrive in 96 DPI device-independent units; at 300 target DPI a 400 x 300 cell
            // renders 1250 x 937.5 pixels.
            Size size = finalSize.Multiply(_targetDpi / 96d);
            double singlePixelRightOverhang;
            var bmps = _frameRenderer.Render(
                    size, 
                    VisualScaling.Create(renderedSize =>
                    {
                        // The overlay scale is the mean of the horizontal and vertical
                        // render-to-layout ratios, so one distorted axis does not dominate.
                        double ratio = ((renderedSize.Width/finalSize.Width) + (renderedSize.Height/finalSize.Height))/2d;
                        double imageLength = Math.Min(finalSize.Width, finalSize.Height);
                        double result = ScaleBelowThreshold(ratio, imageLength, OVERLAY_DOWNSCALING_IMAGE_LENGTH_THRESHOLD);
                        // Results within 1 % of 1 snap to exactly 1, so near-unity renders keep
                        // overlays at their native size.
                        return Math.Abs(result - 1d) < 0.01 ? 1d : result;
                    }),
                    _physicalSize ? (double?) _targetDpi : null,
                    out singlePixelRightOverhang);
            // The renderer is expected to return square pixels, as one scale factor is applied to
            // both axes.
            Assertion.IsTrue(FloatingPointExtensions.AlmostEqual(bmps.DpiX, bmps.DpiY));

            DesiredPosition = _positioningFunc(_mediaFrame, finalSize);
            return bmps;
        }

        public override Size Measure(Size availableSize)
        {
            // An empty or non-finite available size, such as an unconstrained layout pass, falls
            // back to 1024 x 1024 so the fit ratios stay finite.
            _availableSize = availableSize.IsEmpty || availableSize.Width.IsNaNOrInfinity() ||
                           availableSize.Height.IsNaNOrInfinity()
                             ? _defaultAvailableSize
                             : availableSize;

            // Stretched frames are scaled uniformly to the smaller of the two fit ratios so the
            // aspect ratio is kept; physical frames use 96 / source DPI, so a 254 DPI source of
            // 1000 pixels measures about 378 device-independent units, its true printed size.
            return new Size(_mediaFrame.Width, _mediaFrame.Height).Multiply(Stretch ? Math.Min(_availableSize.Width / _mediaFrame.Width, _availableSize.Height / _mediaFrame.Height): 96d / _sourceDpi);
        }

        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // The renderer is passed in but disposed here, so the provider owns it once
                    // constructed.
                    _frameRenderer?.Dispose();
                }

                _isDisposed = true;
            }
            base.Dispose(disposing);
        }
    }

}
