/*
 * Holds one draggable point as a fixed initial position plus an offset vector. Setting
 * Transformation recomputes the absolute X and Y, each raising its own change notification. It
 * then calls the callback given at construction so the owner can refresh its spline.
 * ConvertedTransformedPosition combines the two coordinates into a Point.
 */
namespace Evvovik.Presentation.VolumeAdjustment
{
    using System;
    using System.Windows;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Debugging;
    using Evvovik.Presentation.VolumeAdjustment.Contracts;

    public class ControlPointViewModel : ViewModelBase, IControlPointViewModel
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
            // The offset starts at zero, so the converted position begins equal to the initial
            // position.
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
                // An offset within the 0.01 tolerance of the current one is ignored, so tiny
                // jitter raises no notifications and triggers no spline update.
                if (_visualTransformation.AlmostEqual(value, 0.01))
                {
                    return;
                }
                _visualTransformation = value;
                ConvertedTransformedPositionX = _initialPosition.X + _visualTransformation.X;
                ConvertedTransformedPositionY = _initialPosition.Y + _visualTransformation.Y;
                // The callback runs only after both coordinates are updated, so it sees the new
                // position.
                _updateSplinePointsAction();
            }
        }

        public Point InitialPosition
        {
            get => _initialPosition;
        }
        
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

        public Point ConvertedTransformedPosition
        {
            get
            {
                // Built fresh on each read; no change notification is raised under this property's
                // own name, only for X and Y.
                return new Point(ConvertedTransformedPositionX,ConvertedTransformedPositionY);
            }
        }
    }
}
