using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Reporting;

namespace Evvovik.Reporting
{
    /// <summary>
    ///     A type of <see cref="ImageProvider" /> which generates images via rendering a <see cref="IMediaFrameModel" />
    /// </summary>
    internal sealed class MediaFrameImageProvider : ImageProvider
    {
        #region Fields

        private static readonly Size _defaultAvailableSize = new Size(1024, 1024);
        private readonly IMediaFrameModel _mediaFrame;
        private readonly IMediaFrameModelRenderer _frameRenderer;
        private readonly double _targetDpi;
        private readonly bool _physicalSize;
        private readonly Func<IMediaFrameModel, Size, Point> _positioningFunc;
        private readonly double _sourceDpi;

        private bool _isDisposed;
        private Size _availableSize = _defaultAvailableSize;

        #endregion

        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="mediaFrame">A model of the media frame to render an image for</param>
        /// <param name="renderer">The renderer to use to render the image</param>
        /// <param name="targetDpi">The resolution of the target device (printer, screen) for the image</param>
        /// <param name="physicalSize">If true the physical size of the item will be preserved</param>
        /// <param name="positioningFunc">Func to retrieve the center position of a <see cref="IMediaFrameModel" /></param>
        /// <param name="sourceResolution">The resolution (dpm) of the images source</param>
        public MediaFrameImageProvider(IMediaFrameModel mediaFrame, IMediaFrameModelRenderer renderer,
            double targetDpi, bool physicalSize, Func<IMediaFrameModel, Size, Point> positioningFunc,
            Func<double> sourceResolution)
        {
            Assertion.NotNull(mediaFrame, () => mediaFrame);
            Assertion.NotNull(renderer, () => renderer);
            Assertion.IsTrue(targetDpi > 0, "targetDpi");
            Assertion.NotNull(positioningFunc, () => positioningFunc);

            _mediaFrame = mediaFrame;
            _frameRenderer = renderer;
            _targetDpi = targetDpi;
            _physicalSize = physicalSize;
            _positioningFunc = positioningFunc;

            // Only physical-size mode uses the source resolution, so in stretch mode _sourceDpi
            // stays 0 and sourceResolution may be null.
            if (!_physicalSize)
                return;
            if (sourceResolution == null)
                throw new OwsInvalidArgumentException(
                    $"If {nameof(physicalSize)} is set to true the parameter sourceResolution must not be null.",
                    nameof(sourceResolution));

            // Converts the source resolution, taken as dots per millimetre, into dots per inch
            // (25.4 mm per inch). For example, 10 dpm gives 2.54 dpi. A zero result from
            // sourceResolution yields infinity.
            _sourceDpi = 25.4 / sourceResolution();
        }

        #endregion

        #region ImageProvider

        /// <inheritdoc />
        public override bool Stretch => !_physicalSize;

        /// <inheritdoc />
        public override BitmapSource Get(Size finalSize)
        {
            if (Stretch)
            {
                IsEnoughSpaceInXDirection = true;
                IsEnoughSpaceInYDirection = true;
            }
            else
            {
                // The comparison is strict, so a frame exactly as large as the available space
                // counts as not fitting. Each direction gets its own result.
                IsEnoughSpaceInXDirection = _availableSize.Width > finalSize.Width;
                IsEnoughSpaceInYDirection = _availableSize.Height > finalSize.Height;
            }

            // finalSize is in 96-dpi units, so it is scaled to device pixels. For example, 100
            // units at 300 dpi gives 312.5 pixels.
            var renderResolution = finalSize.Multiply(_targetDpi / 96);

            var bitmapSource = _frameRenderer
                .Render(renderResolution, VisualScaling.Create(sc =>
                    {
                        // The averaged X/Y ratio between the scaling size and the final size is
                        // the visual scale factor.
                        var scale = (sc.Width / finalSize.Width + sc.Height / finalSize.Height) / 2;
                        var scaled = ScaleBelowThreshold(scale, Math.Min(finalSize.Width, finalSize.Height), 400);
                        // Values within 1% of 1 snap to exactly 1, so near-identity renders are
                        // not rescaled.
                        return Math.Abs(scaled - 1) < 0.01 ? 1 : scaled;
                    }),
                    _physicalSize ? _targetDpi : (double?) null, out _);

            Assertion.IsTrue(FloatingPointExtensions.AlmostEqual(bitmapSource.DpiX, bitmapSource.DpiY));

            // The position is recomputed on every Get because it depends on finalSize.
            DesiredPosition = _positioningFunc(_mediaFrame, finalSize);

            return bitmapSource;
        }

        /// <inheritdoc />
        public override Size Measure(Size availableSize)
        {
            // Layout may pass an unbounded or empty size, so a fixed 1024x1024 default keeps the
            // fit ratio and the space check finite.
            _availableSize = availableSize.IsEmpty
                             || availableSize.Width.IsNaNOrInfinity() ||
                             availableSize.Height.IsNaNOrInfinity()
                ? _defaultAvailableSize
                : availableSize;

            var stretch = Stretch;
            return new Size(_mediaFrame.Width, _mediaFrame.Height).Multiply(stretch
                ? Math.Min(_availableSize.Width / _mediaFrame.Width, _availableSize.Height / _mediaFrame.Height)
                : 96 / _sourceDpi);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls release the renderer only once, while the
            // base class is still always notified.
            if (!_isDisposed)
            {
                if (disposing)
                    _frameRenderer?.Dispose();
                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
