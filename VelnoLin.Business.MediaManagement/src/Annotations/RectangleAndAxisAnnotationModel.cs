using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The outline of another frame's slice together with that slice's axis, each in its own
    /// colour (the Endo layout's 3D view).
    /// </summary>
    public class RectangleAndAxisAnnotationModel : RectangleAnnotationModel
    {
        private double _axisThickness = 1.0;
        private bool _isRectangleHighlighted;
        private Point3D _axisPosition;
        private Vector3D _axisDirection;
        private double _axisMovementAlongNormal;

        public RectangleAndAxisAnnotationModel(Guid mediaFrameSliceGuid, OrientedRectangle slice, RectangleAnnotationAppearance appearance,
            Color axisColor, Color rectangleColor, Color rectangleHighlightedColor)
            : base(mediaFrameSliceGuid, slice, appearance)
        {
            AxisColor = axisColor;
            RectangleColor = rectangleColor;
            RectangleHighlightedColor = rectangleHighlightedColor;
        }

        public Color AxisColor { get; }

        public Color RectangleColor { get; }

        public Color RectangleHighlightedColor { get; }

        public double AxisThickness
        {
            get { return _axisThickness; }
            set { CompareSetRaiseProperty(ref _axisThickness, value); }
        }

        /// <summary>True while the outlined slice's frame is the current one; see <see cref="HighlightRectangle"/>.</summary>
        public bool IsRectangleHighlighted
        {
            get { return _isRectangleHighlighted; }
            private set
            {
                if (CompareSetRaiseProperty(ref _isRectangleHighlighted, value))
                    RaisePropertyChanged(nameof(CurrentRectangleColor));
            }
        }

        /// <summary>The colour the rectangle is drawn in: the highlighted colour while highlighted.</summary>
        public Color CurrentRectangleColor => IsRectangleHighlighted ? RectangleHighlightedColor : RectangleColor;

        /// <summary>A point of the axis (volume coordinates); see <see cref="UpdateAxisPosition"/>.</summary>
        public Point3D AxisPosition
        {
            get { return _axisPosition; }
            private set { CompareSetRaiseProperty(ref _axisPosition, value); }
        }

        /// <summary>The unit direction the axis runs along (zero before the axis was placed).</summary>
        public Vector3D AxisDirection
        {
            get { return _axisDirection; }
            private set { CompareSetRaiseProperty(ref _axisDirection, value); }
        }

        /// <summary>
        /// How far the axis lies from the reference position along the outlined slice's normal
        /// (signed, volume units); set by the layout that places the axis.
        /// </summary>
        public double AxisMovementAlongNormal
        {
            get { return _axisMovementAlongNormal; }
            set { CompareSetRaiseProperty(ref _axisMovementAlongNormal, value); }
        }

        /// <summary>Draws the rectangle highlighted (the slice's frame is the current one) or not.</summary>
        public void HighlightRectangle(bool highlight)
        {
            IsRectangleHighlighted = highlight;
        }

        /// <summary>
        /// Places the axis: it runs along <paramref name="axisDirection"/> through
        /// <paramref name="referencePoint"/>, and <see cref="AxisPosition"/> becomes the point of it
        /// nearest to <paramref name="crossingReferencePoint"/> (the reference point of the slice
        /// crossing it). A zero direction leaves the axis at <paramref name="referencePoint"/>.
        /// </summary>
        public void UpdateAxisPosition(Point3D referencePoint, Point3D crossingReferencePoint, Vector3D axisDirection)
        {
            var direction = axisDirection;
            if (direction.LengthSquared > 0)
                direction.Normalize();
            else
                direction = new Vector3D();

            AxisDirection = direction;
            AxisPosition = referencePoint + Vector3D.DotProduct(crossingReferencePoint - referencePoint, direction) * direction;
        }
    }
}
