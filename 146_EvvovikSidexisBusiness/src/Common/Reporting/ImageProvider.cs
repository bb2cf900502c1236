using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// <para>
    /// Delivers an image on demand.
    /// </para>
    /// <para>
    /// A derived class may measure first to find out the optimal size. Once the actual image is needed,
    /// the fixed size is given for image generation in input parameter <code>finalSize</code>.
    /// </para>
    /// </summary>
    public abstract class ImageProvider : ViewModelBase
    {
        private Point _desiredPosition;
        private double _desiredOverlayFontSize;
        private bool _isEnoughSpaceInXDirection;
        private bool _isEnoughSpaceInYDirection;


        /// <summary>
        /// Gets a value indicating whether the image should be stretched or scaled 1:1.
        /// </summary>
        public abstract bool Stretch { get; }

        /// <summary>
        /// Creates the image for the given final size.
        /// </summary>
        /// <param name="finalSize">the final size</param>
        /// <returns>the image</returns>
        public abstract BitmapSource Get(Size finalSize);

        /// <summary>
        /// Measures the desired size of the image.
        /// </summary>
        /// <param name="availableSize">Size of the available.</param>
        /// <returns>the desired size</returns>
        public abstract Size Measure(Size availableSize);

        /// <summary>
        /// Gets the desired position where we want to place the overlay.
        /// </summary>
        public Point DesiredPosition
        {
            get 
            { 
                return _desiredPosition; 
            }
            protected set
            {
                // Positions are compared with AlmostEqual, not exact equality, so tiny floating
                // point changes from repeated measuring raise no change notification.
                if (_desiredPosition.X.AlmostEqual(value.X) && _desiredPosition.Y.AlmostEqual(value.Y))
                {
                    return;
                }
                _desiredPosition = value;
                RaisePropertyChanged("DesiredPosition");
            }
        }

        /// <summary>
        /// Gets the desired font size where we want to place the overlay.
        /// </summary>
        public double DesiredOverlayFontSize 
        { 
            get
            {
                return _desiredOverlayFontSize;
            }
            protected set
            {
                // AlmostEqual keeps small rounding differences in a recomputed font size from
                // raising repeated change notifications.
                if (_desiredOverlayFontSize.AlmostEqual(value))
                {
                    return;
                }
                _desiredOverlayFontSize = value;
                RaisePropertyChanged("DesiredOverlayFontSize");
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is enough space in X direction.
        /// </summary>
        public bool IsEnoughSpaceInXDirection
        {
            get
            {
                return _isEnoughSpaceInXDirection;
            }
            protected set
            {
                if (value == _isEnoughSpaceInXDirection)
                {
                    return;
                }
                _isEnoughSpaceInXDirection = value;
                RaisePropertyChanged("IsEnoughSpaceInXDirection");
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is enough space in Y direction.
        /// </summary>
        public bool IsEnoughSpaceInYDirection
        {
            get
            {
                return _isEnoughSpaceInYDirection;
            }
            protected set
            {
                if (value != _isEnoughSpaceInYDirection)
                {
                    _isEnoughSpaceInYDirection = value;
                    RaisePropertyChanged("IsEnoughSpaceInYDirection");
                }
            }
        }

        /// <summary>
        /// Scales the given value if the reference value falls below a certain threshold.
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="reference">the reference value</param>
        /// <param name="threshold">the threshold</param>
        /// <returns>scaled value</returns>
        protected double ScaleBelowThreshold(double value, double reference, double threshold)
        {
            // At or above the threshold the value comes back unchanged, so scaling only applies to
            // small references.
            if (reference >= threshold)
            {
                return value;
            }
            // The factor is below 1 here, so the value can only shrink, never grow. For example,
            // value 10, reference 50 and threshold 100 give factor 0.5 and a result of 5. A
            // threshold of 0 or less never reaches this line for a reference of 0 or more, because
            // the early return above catches it.
            double factor = reference/threshold;
            return value * factor;
        }

        protected ImageProvider()
        {
            // Derived classes start from a 10 point overlay font and assume there is enough space
            // in both directions until their measuring says otherwise.
            _desiredOverlayFontSize = 10;
            _isEnoughSpaceInXDirection = true;
            _isEnoughSpaceInYDirection = true;
        }
    }
}
