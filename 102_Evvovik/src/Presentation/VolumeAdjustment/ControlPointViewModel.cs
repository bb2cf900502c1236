/*
 * Holds a draggable point's fixed start position and its current offset, and exposes the resulting
 * position as bindable X and Y values. Setting Transformation recomputes both coordinates as start
 * plus offset. It then runs the callback given at construction so the owner can rebuild its spline
 * from the new positions.
 */
using System;
using System.Windows;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Debugging;

namespace Evvovik.Presentation.VolumeAdjustment
{
    public class ControlPointViewModel : ViewModelBase
    {
        private readonly Action _updateSplinePointsAction;
        private readonly Point _initialPosition;
        private double _convertedTransformedPositionY;
        private double _convertedTransformedPositionX;
        private Vector _visualTransformation;


        public ControlPointViewModel(Point initialPosition, Action updateSplinePointsAction)
        {
            _initialPosition = initialPosition;
            _updateSplinePointsAction = updateSplinePointsAction;

            // Until an offset is set, the converted position equals the start position.
            ConvertedTransformedPositionY = _initialPosition.Y;
            ConvertedTransformedPositionX = _initialPosition.X;

            if (!DesignTime.IsInDesignMode)
                this.RegisterForDebug(string.Empty, true);
        }

        public Vector Transformation
        {
            get => _visualTransformation;
            set
            {
                // Offsets that AlmostEqual treats as equal to the stored one within 0.01 are
                // ignored, so no property change is raised and the callback does not run.
                if (FloatingPointExtensions.AlmostEqual(_visualTransformation, value, 0.01))
                    return;

                _visualTransformation = value;

                // The start position never changes, so each offset is applied to the original
                // point rather than accumulating on the previous result.
                var initialPosition = _initialPosition;
                ConvertedTransformedPositionX = initialPosition.X + _visualTransformation.X;
                ConvertedTransformedPositionY = initialPosition.Y + _visualTransformation.Y;
                // Runs only after both coordinates are updated, so the callback reads a consistent
                // position.
                _updateSplinePointsAction();
            }
        }

        public Point InitialPosition => _initialPosition;

        public double ConvertedTransformedPositionY
        {
            get => _convertedTransformedPositionY;
            private set => CompareSetRaiseProperty(ref _convertedTransformedPositionY, value, () => ConvertedTransformedPositionY);
        }

        public double ConvertedTransformedPositionX
        {
            get => _convertedTransformedPositionX;
            private set => CompareSetRaiseProperty(ref _convertedTransformedPositionX, value, () => ConvertedTransformedPositionX);
        }
        public Point ConvertedTransformedPosition => new Point(ConvertedTransformedPositionX, ConvertedTransformedPositionY);
    }
}
