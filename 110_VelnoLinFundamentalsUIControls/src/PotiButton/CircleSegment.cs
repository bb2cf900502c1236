/*
 * Draws a ring-shaped WPF shape whose visible part is a wedge running clockwise from the 12
 * o'clock position to an angle derived from Value, Minimum, DefaultValue and Maximum. A change to
 * any of those four dependency properties runs OnHandleValueChange. It skips degenerate ranges,
 * gets the angle from PotiButtonCalculationHelper, stores it in the private Angle and requests a
 * redraw. When rendering, DefiningGeometry builds a disc of Radius, cuts out a hole of
 * InnerRadius, and subtracts the polygon from GetClippingShape, which covers everything outside
 * the wedge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VelnoLin.Fundamentals.UI.Controls.PotiButton
{
    /// <summary>
    /// The geometry always lies in the square from (0,0) to (2*Radius, 2*Radius), whatever the
    /// element's Width and Height are.
    /// </summary>
    public class CircleSegment : Shape
    {
        #region Static//---------------------------------------------------------------------

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(nameof(Radius), typeof(double), typeof(CircleSegment), new PropertyMetadata(0d));
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register(nameof(InnerRadius), typeof(double), typeof(CircleSegment), new PropertyMetadata(0d));
        /// <summary>
        /// Only the four value-range properties register HandleValueChanged; Radius and InnerRadius
        /// have no callback and are read whenever DefiningGeometry is next built.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(CircleSegment), new PropertyMetadata(0d, HandleValueChanged));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(CircleSegment), new PropertyMetadata(0d, HandleValueChanged));
        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register(nameof(DefaultValue), typeof(double), typeof(CircleSegment), new PropertyMetadata(0d, HandleValueChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(CircleSegment), new PropertyMetadata(0d, HandleValueChanged));

        #endregion

        #region Properties//-----------------------------------------------------------------

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set
            {
                SetValue(ValueProperty, value);
            }
        }


        public double DefaultValue
        {
            get => (double)GetValue(DefaultValueProperty);
            set
            {
                SetValue(DefaultValueProperty, value);
            }
        }


        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set
            {
                SetValue(MinimumProperty, value);
            }
        }


        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set
            {
                SetValue(MaximumProperty, value);
            }
        }


        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set
            {
                SetValue(RadiusProperty, value);
            }
        }


        public double InnerRadius
        {
            get => (double)GetValue(InnerRadiusProperty);
            set
            {
                SetValue(InnerRadiusProperty, value);
            }
        }


        protected override Geometry DefiningGeometry
        {
            get
            {
                // A Rect built from a size alone starts at the origin, so the outer circle is
                // centered at (Radius, Radius).
                EllipseGeometry outerGeometry = new EllipseGeometry(new Rect(new Size(Radius * 2, Radius * 2)));

                (double X, double Y) center = ((outerGeometry.Bounds.Width / 2), (outerGeometry.Bounds.Width / 2));
                // Both center coordinates come from the bounds' width, which works because the
                // bounding rect is square.
                EllipseGeometry innerGeometry = new EllipseGeometry(new Point(center.X, center.Y), InnerRadius, InnerRadius);

                CombinedGeometry donutHoleGeometry = new CombinedGeometry(GeometryCombineMode.Exclude, outerGeometry, innerGeometry);

                PathFigureCollection pathCollection = new PathFigureCollection();
                pathCollection.Add(GetClippingShape(Angle));
                PathGeometry clippingGeometry = new PathGeometry(pathCollection);

                // Subtracting the clip polygon leaves only the ring between 12 o'clock and the end
                // point for Angle; with Angle 0 the polygon covers the whole square and nothing is
                // drawn.
                return new CombinedGeometry(GeometryCombineMode.Exclude, donutHoleGeometry, clippingGeometry);
            }
        }


        /// <summary>
        /// Written only by OnHandleValueChange and 0 until a usable range and value arrive, so a
        /// new segment draws nothing.
        /// </summary>
        private double _angle;

        private double Angle
        {
            get => _angle;
            set
            {
                _angle = value;
            }
        }
        #endregion

        #region public Methods//-------------------------------------------------------------

        public CircleSegment()
        {
        }

        #endregion	

        #region Protected Methods//----------------------------------------------------------

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Forces DefiningGeometry to be rebuilt after a layout size change.
            InvalidateVisual();
        }


        #endregion	

        #region Private Methods//------------------------------------------------------------

        /// <summary>
        /// One static callback serves all four value-range properties; it does nothing when the
        /// sender is not a CircleSegment.
        /// </summary>
        private static void HandleValueChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CircleSegment segment)
                segment.OnHandleValueChange();
        }

        private void OnHandleValueChange()
        {
            // Example: Minimum 0, DefaultValue 20, Maximum 100 gives defToMax 80 and defToMin 20,
            // so the bounds become -60 and 100 around the default.
            var defToMax = Maximum - DefaultValue;
            var defToMin = DefaultValue - Minimum;
            var defaultMaximumIsGreater = defToMax > defToMin;
            double upperBound;
            double lowerBound;
            double anglePerMaximumRatio;

            // The bounds are symmetric around DefaultValue using the larger distance, and serve
            // only for the degenerate-range check below.
            if (defaultMaximumIsGreater)
            {
                lowerBound = DefaultValue - defToMax;
                upperBound = DefaultValue + defToMax;
            }
            else
            {
                upperBound = DefaultValue + defToMin;
                lowerBound = DefaultValue - defToMin;
            }
            // With all four properties at their initial 0 both distances are 0, so the method
            // returns here and leaves Angle and the visual unchanged.
            if (Math.Abs(upperBound - lowerBound) < 0.001)
            {
                return;
            }
            anglePerMaximumRatio = PotiButtonCalculationHelper.CalculateAngele(Maximum, DefaultValue, Minimum, Value);
            // A non-finite result is replaced by 0, which hides the whole segment rather than
            // passing NaN or infinity into the geometry.
            if (double.IsInfinity(anglePerMaximumRatio) || double.IsNaN(anglePerMaximumRatio))
            {
                Angle = 0;
            }
            else
            {
                Angle = anglePerMaximumRatio;
            }
            InvalidateVisual();
        }



        /// <summary>
        /// Builds a closed polygon over the square of side 2*Radius that starts at 12 o'clock, runs
        /// through the center to a point on the square's edge, then follows the corners back to 12
        /// o'clock. The point moves linearly along the edges, 45 units per half side and 90 per
        /// full side, so values mark perimeter positions rather than exact trigonometric angles.
        /// </summary>
        private PathFigure GetClippingShape(double angle)
        {
            PathFigure pathFigure = new PathFigure();
            PathSegmentCollection pathSegments = pathFigure.Segments;

            LineSegment lineSegment;

            // Starting at top-center and going to the center makes the polygon's first edge the 12
            // o'clock ray where the visible wedge begins.
            pathFigure.StartPoint = new Point(Radius, 0);

            lineSegment = new LineSegment(new Point(Radius, Radius), true);
            lineSegment.IsSmoothJoin = true;
            pathSegments.Add(lineSegment);

            // Top edge, right half: with Radius 50 and angle 22.5 the point is (75, 0).
            if (angle <= 45)
            {
                lineSegment = new LineSegment(new Point(Radius + angle * Radius / 45, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(Radius * 2, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(Radius * 2, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);
            }
            else if (angle <= 135)
            {
                // Right edge, downward: with Radius 50 and angle 90 the point is (100, 50), the 3
                // o'clock position.
                lineSegment = new LineSegment(new Point(Radius * 2, (angle - 45) * (Radius * 2) / 90), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(Radius * 2, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);
            }
            else if (angle <= 180)
            {
                // Bottom edge, right half: x runs from 2*Radius at 135 to Radius at 180.
                lineSegment = new LineSegment(new Point(Radius + (Radius - (angle - 135) * Radius / 45), Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);
            }
            else if (angle <= 225)
            {
                // Bottom edge, left half: x runs from Radius at 180 to 0 at 225.
                lineSegment = new LineSegment(new Point(Radius - (angle - 180) * Radius / 45, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, Radius * 2), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);
            }
            else if (angle <= 315)
            {
                // Left edge, upward: y runs from 2*Radius at 225 to 0 at 315.
                lineSegment = new LineSegment(new Point(0, Radius * 2 - ((angle - 225) * Radius * 2) / 90), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);

                lineSegment = new LineSegment(new Point(0, 0), true);
                lineSegment.IsSmoothJoin = true;
                pathSegments.Add(lineSegment);
            }
            else
            {
                // Top edge, left half: at 360 the point equals the start, so the polygon has no
                // area and the whole ring shows; above 360 no point is added, the figure collapses
                // to the start-to-center line and again clips nothing.
                if (angle <= 360)
                {
                    lineSegment = new LineSegment(new Point((angle - 315) * Radius / 45, 0), true);
                    lineSegment.IsSmoothJoin = true;
                    pathSegments.Add(lineSegment);
                }
            }

            // Closing returns to (Radius, 0), so the polygon covers the region from the end point
            // clockwise back to 12 o'clock.
            pathFigure.IsClosed = true;
            return pathFigure;
        }

        #endregion	
    }
}
