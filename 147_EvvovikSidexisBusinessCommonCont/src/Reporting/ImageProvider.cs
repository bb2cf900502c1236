/*
 * Base for images placed in report cells. Derived classes measure and render the bitmap, and
 * publish a position, an overlay font size and per-axis space flags through change notifications.
 * Each setter skips notification when the value is unchanged, with doubles compared by tolerance
 * through AlmostEqual. Disposal uses the standard pattern, and a flag ensures Dispose(bool) runs
 * its body only once.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public abstract class ImageProvider : INotifyPropertyChanged, IDisposable
    {
        private bool _isDisposed;
        /// <summary>
        /// Overlay text starts at 10 until a derived class sets another size.
        /// </summary>
        private double _desiredOverlayFontSize = 10d;
        private Point _desiredPosition;
        /// <summary>
        /// Both space flags start true, so a change is only raised once a derived class reports a
        /// shortage.
        /// </summary>
        private bool _isEnoughSpaceInXDirection = true;
        private bool _isEnoughSpaceInYDirection = true;

        /// <summary>
        /// Derived classes decide whether the image stretches, how much space it asks for, and how
        /// it renders at the size finally granted.
        /// </summary>
        public abstract bool Stretch { get; }
        public abstract BitmapSource Get(Size finalSize);
        public abstract Size Measure(Size availableSize);

        public Point DesiredPosition
        {
            get { return _desiredPosition; }
            protected set
            {
                // A move within tolerance on both axes raises no notification, which avoids layout
                // churn from rounding noise.
                if (_desiredPosition.X.AlmostEqual(value.X) && _desiredPosition.Y.AlmostEqual(value.Y))
                {
                    return;
                }

                _desiredPosition = value;
                OnPropertyChanged();
            }
        }

        public double DesiredOverlayFontSize
        {
            get { return _desiredOverlayFontSize; }
            protected set
            {
                if (_desiredOverlayFontSize.AlmostEqual(value))
                {
                    return;
                }

                _desiredOverlayFontSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns if there is enough space for the image in x direction in all cells
        /// </summary>
        public bool IsEnoughSpaceInXDirection
        {
            get { return _isEnoughSpaceInXDirection; }
            protected set
            {
                if (value == _isEnoughSpaceInXDirection)
                {
                    return;
                }
                _isEnoughSpaceInXDirection = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns if there is enough space for the image in y direction in all cells
        /// </summary>
        public bool IsEnoughSpaceInYDirection
        {
            get { return _isEnoughSpaceInYDirection; }
            protected set
            {
                if (value == _isEnoughSpaceInYDirection)
                {
                    return;
                }

                _isEnoughSpaceInYDirection = value;
                OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs only if Dispose was never called, and passes false so managed resources are left
        /// alone.
        /// </summary>
        ~ImageProvider()
        {
            Dispose(false);
        }

        /// <summary>
        /// Shrinks a value in proportion when the reference falls below the threshold. For value
        /// 12, reference 5 and threshold 10, the scale is 0.5 and the result is 6.
        /// </summary>
        protected double ScaleBelowThreshold(double value, double reference, double threshold)
        {
            // A reference at or above the threshold, or NaN, returns the value unchanged.
            if (!(reference < threshold))
            {
                return value;
            }

            var scale = reference/threshold;
            return value*scale;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because cleanup has already run.
            GC.SuppressFinalize(this);
        }
    }
}
