using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    ///     Defines an image provider providing images centered in the available area.
    /// </summary>
    public sealed class WorkspaceImageProvider : ImageProvider
    {
        #region Fields

        /// <summary>
        ///     The area available for the image.
        /// </summary>
        private readonly Size _fractionOfAvailableSpace;

        /// <summary>
        ///     Delegate method to calculate the centering point.
        /// </summary>
        private readonly Func<Size, Size, Point, Point> _centeringFunc;

        /// <summary>
        ///     The enclosed <see cref="ImageProvider"/> instance.
        /// </summary>
        private readonly ImageProvider _innerProvider;

        /// <summary>
        ///     Flags whether this instance is disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        ///     The size available for the image.
        /// </summary>
        private Size _availableWorkspaceSize;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceImageProvider" /> class.
        /// </summary>
        /// <param name="fractionOfAvailableSpace">The area available for the image..</param>
        /// <param name="centeringFunc">The delegate to calculate the centering point.</param>
        /// <param name="innerProvider">The actual <see cref="ImageProvider" /> instance.</param>
        public WorkspaceImageProvider(Size fractionOfAvailableSpace, Func<Size, Size, Point, Point> centeringFunc, ImageProvider innerProvider)
        {
            // Each component of the fraction scales the width and height of the available area in
            // Measure; for example 0.5 x 0.5 on an 800 x 600 area measures the inner image at 400
            // x 300.
            Assertion.IsTrue(Size.Empty != fractionOfAvailableSpace, nameof(fractionOfAvailableSpace));
            Assertion.NotNull(centeringFunc, () => centeringFunc);
            Assertion.NotNull(innerProvider, () => innerProvider);

            _fractionOfAvailableSpace = fractionOfAvailableSpace;
            _centeringFunc = centeringFunc;
            _innerProvider = innerProvider;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether to stretch the image to preserve the desired aspect ratio.
        /// </summary>
        /// <value>
        ///     <c>true</c> if it is stretching; otherwise, <c>false</c>.
        /// </value>
        public override bool Stretch => _innerProvider.Stretch;

        #endregion

        #region Methods

        /// <summary>
        ///     Returns an image of the specific size.
        /// </summary>
        /// <param name="finalSize">The size parameter is the size of the image.</param>
        /// <returns>
        ///     A bitmap source.
        /// </returns>
        public override BitmapSource Get(Size finalSize)
        {
            var image = _innerProvider.Get(finalSize);

            // The position uses the full workspace size stored by the last Measure, so Measure
            // must run before Get; otherwise the workspace size is still the default 0 x 0.
            DesiredPosition = _centeringFunc(finalSize, _availableWorkspaceSize, _innerProvider.DesiredPosition);
            // The overlay font size is derived from the smaller side of the final image, with 250
            // passed as the threshold and 10 as the base size.
            DesiredOverlayFontSize = ScaleBelowThreshold(10, Math.Min(finalSize.Width, finalSize.Height), 250);

            return image;
        }

        /// <summary>
        /// Visible size for image.
        /// </summary>
        /// <param name="availableSize">The visible area for image.</param>
        /// <returns>
        ///     Visible size for image in region of <paramref name="availableSize" />.
        /// </returns>
        public override Size Measure(Size availableSize)
        {
            // The unscaled size is kept for positioning in Get, while only the scaled fraction is
            // passed to the inner provider.
            _availableWorkspaceSize = availableSize;

            return _innerProvider.Measure(new Size(availableSize.Width * _fractionOfAvailableSpace.Width, availableSize.Height * _fractionOfAvailableSpace.Height));
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        /// <param name="disposing">
        ///     The instance is disposed if <paramref name="disposing" /> is <code>True</code>.
        ///     If <paramref name="disposing" /> is <code>False</code> the <see cref="object" />
        ///     <see cref="M: Object.Finalize()">Finalize</see>d.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls dispose the inner provider only once; the
            // base class is still called every time.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // The inner provider is owned by this instance and is released only on
                    // explicit disposal, not from a finalizer.
                    _innerProvider.Dispose();
                }

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
