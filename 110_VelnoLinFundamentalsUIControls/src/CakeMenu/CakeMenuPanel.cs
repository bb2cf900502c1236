using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Fundamentals.UI.Controls.CakeMenu
{
    /// <summary>
    /// A rounded menu layout panel.
    /// </summary>
    internal class CakeMenuPanel : System.Windows.Controls.Panel
    {
        /// <summary>
        /// Background brush used to mark an item as selected.
        /// </summary>
        public Brush SelectedItemBackground
        {
            get { return (Brush)GetValue(SelectedItemBackgroundProperty); }
            set { SetValue(SelectedItemBackgroundProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemBackgroundProperty =
          DependencyProperty.Register("SelectedItemBackground", typeof(Brush), typeof(CakeMenuPanel));

        #region HANDLERS AND OVERRIDES
        #region Property changed
        /// <summary>
        /// This override is called any time any dependency property is changed.
        /// This implementation only cares about changes to the Background (a 
        /// property inherited from the base class) and 
        /// SelectedItemBackground, both of which require a redraw.
        /// </summary>
        /// <param name="args">Infomration about the property change.</param>
        protected override void OnPropertyChanged(
          DependencyPropertyChangedEventArgs args)
        {
            if (args.Property == BackgroundProperty ||
                args.Property == SelectedItemBackgroundProperty)
            {
                // Other properties don't affect the drawing, so they don't force a redraw.
                InvalidateVisual();
            }

            base.OnPropertyChanged(args);
        }
        #endregion

        #region Layout
        /// <summary>
        /// This implementation of MeasureOverride simply measures its children,
        /// giving them an infinite size as a constraint to what they desire.
        /// </summary>
        /// <param name="availablesize">Available size.</param>
        /// <returns>Available size.</returns>
        protected override Size MeasureOverride(Size availablesize)
        {
            //
            // Tell all children to measure themselves so they return a sensible
            // DesiredSize.
            //
            foreach (UIElement child in Children)
            {
                // Infinite constraint lets each child report its natural size, which the placement
                // math subtracts to centre it.
                child.Measure(
                  new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            }

            // Takes all available space; an infinite available size here would make the centre
            // infinite, so an unbounded side takes the other side's length, or 0 if both are unbounded.
            double width = Double.IsInfinity(availablesize.Width) ? availablesize.Height : availablesize.Width;
            double height = Double.IsInfinity(availablesize.Height) ? availablesize.Width : availablesize.Height;
            if (Double.IsInfinity(width)) width = 0;
            if (Double.IsInfinity(height)) height = 0;
            return new Size(width, height);
        }

        /// <summary>
        /// This implementation of ArrangeOverride takes all the child elements
        /// and places them in a circle within the wheel.
        /// </summary>
        /// <param name="finalsize">Arrangement size.</param>
        /// <returns>Final displayed size.</returns>
        protected override Size ArrangeOverride(Size finalsize)
        {
            // Uses DesiredSize, which MeasureOverride sets from the available size, instead of
            // finalsize; both methods must agree so items land on the drawn ring.
            Size panelSize = DesiredSize;

            //
            // Based on our current size, compute the absolute coordinates of our
            // center point and our outer radius.
            //
            double xCenter = panelSize.Width / 2;
            double yCenter = panelSize.Height / 2;
            double theta;

            Point center = new Point(xCenter, yCenter);

            //
            // Only do work if there are any elements to arrange.
            //
            Int32 childrenCount = Children.Count;
            // With no children the 360 / count division is skipped, avoiding an infinite step.
            if (childrenCount != 0)
            {
                //
                // Even out the spacing of the items.
                //
                double deltaTheta = 360.0 / childrenCount;
                theta = 0;

                foreach (UIElement element in Children)
                {
                    // Adding half a step puts each item in the middle of its slice; with 4
                    // children the items sit at 45, 135, 225 and 315 degrees.
                    double radTheta = (theta + deltaTheta / 2) * (Math.PI / 180);
                    // The ring's centre line is used as radius: (1.05 * half-size + 35) / 2. For a
                    // 200-wide panel that is (105 + 35) / 2 = 70, so each item's centre sits 70
                    // from the middle, then is shifted by half its own size.
                    double xChild = (1.05 * xCenter + 35) * Math.Cos(radTheta) / 2 - element.DesiredSize.Width / 2;
                    double yChild = (1.05 * yCenter + 35) * Math.Sin(radTheta) / 2 - element.DesiredSize.Height / 2;

                    element.Arrange(
                      new Rect(
                        center + new Vector(xChild, yChild),
                        element.DesiredSize)
                      );

                    theta += deltaTheta;
                }
            }

            return finalsize;
        }
        #endregion

        #region Mouse handling
        /// <summary>
        /// Update mouse highlighting.
        /// </summary>
        /// <param name="args">Mouse event information.</param>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs args)
        {
            base.OnMouseEnter(args);
            InvalidateVisual();
        }

        /// <summary>
        /// Update mouse highlighting.
        /// </summary>
        /// <param name="args">Mouse event information.</param>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs args)
        {
            base.OnMouseLeave(args);
            InvalidateVisual();
        }

        /// <summary>
        /// Update mouse highlighting.
        /// </summary>
        /// <param name="args">Mouse event information.</param>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonDown(args);
            InvalidateVisual();
        }

        /// <summary>
        /// Update mouse highlighting.
        /// </summary>
        /// <param name="args">Mouse event information.</param>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonUp(args);
            InvalidateVisual();
        }

        /// <summary>
        /// Update mouse highlighting.
        /// </summary>
        /// <param name="args">Mouse event information.</param>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs args)
        {
            base.OnMouseMove(args);
            // Every pointer move redraws, since the hovered slice can change with any move.
            InvalidateVisual();
        }
        #endregion
        #endregion

        #region Rendering
        /// <summary>
        /// This implementation of OnRender renders the wheel background
        /// ellipse and selection arc.
        /// </summary>
        /// <param name="dc">An instance of DrawingContext used to render
        /// the menu.</param>
        protected override void OnRender(DrawingContext dc)
        {
            Size panelSize = DesiredSize;

            //
            // Based on our current size, compute the absolute coordinates of our
            // center point and our outer radius.
            //
            double xCenter = panelSize.Width / 2;
            double yCenter = panelSize.Height / 2;

            Point center = new Point(xCenter, yCenter);

            double theta = 0;
            double deltaTheta = 0;

            Int32 childrenCount = Children.Count;

            if (childrenCount != 0)
            {
                //
                // Even out the spacing of the items.
                //
                deltaTheta = 360.0 / childrenCount;
            }

            //
            // Create the ring background. Simply subtract a smaller ellipse
            // from the larger ellipse.
            //
            dc.PushClip(
              new CombinedGeometry(
                GeometryCombineMode.Exclude,
                new EllipseGeometry(center, xCenter + 1, yCenter + 1),
                new EllipseGeometry(center, 30, 30))
              );

            dc.DrawEllipse(Background, null, center, xCenter, yCenter);

            dc.DrawEllipse(null, null, center, 21, 21);

            //
            // Find the angles of the item under the mouse (if there is one).
            //
            double startAngle = 0;
            double endAngle = 0;

            foreach (UIElement element in Children)
            {
                // No half-step offset here, so slice i covers theta to theta + deltaTheta, which
                // contains item i as placed in ArrangeOverride.
                double radTheta = theta * (Math.PI / 180);

                // Both checks are needed: an element can keep IsMouseOver stale for a moment after
                // the pointer leaves the panel.
                if (IsMouseOver && element.IsMouseOver)
                {
                    startAngle = radTheta;
                    endAngle = startAngle + deltaTheta * (Math.PI / 180);
                }

                theta += deltaTheta;
            }

            // With the pointer over the panel but over no item, start and end stay 0 and the slice
            // is empty, so nothing is highlighted.
            if (IsMouseOver)
            {
                //
                // Draw the slice that shows the selected area of the ring.
                //
                PathGeometry newGeometry = new PathGeometry();
                PathFigure figure = new PathFigure();
                figure.StartPoint = center;
                figure.Segments.Add(
                  new LineSegment(
                    center + new Vector(xCenter * Math.Cos(startAngle), yCenter * Math.Sin(startAngle)),
                    true));
                // Size (1, 1) with isLargeArc false: the arc is scaled up to reach the endpoint,
                // and with fewer than 3 children a slice of 180 degrees or more is not drawn as a
                // large arc.
                figure.Segments.Add(
                  new ArcSegment(
                    center + new Vector(xCenter * Math.Cos(endAngle), yCenter * Math.Sin(endAngle)),
                    new Size(1, 1),
                    0,
                    false,
                    SweepDirection.Clockwise,
                    true));
                figure.Segments.Add(new LineSegment(center, true));
                newGeometry.Figures.Add(figure);

                // Clipping to the slice and then filling the whole ellipse gives a highlighted
                // wedge; the outer clip still removes the hole.
                dc.PushClip(newGeometry);

                dc.DrawEllipse(SelectedItemBackground, null, center, xCenter, yCenter);

                // Then draw the hole
                dc.DrawEllipse(null, null, center, 35, 35);

                // Pops the slice clip; the final Pop below matches the ring clip, so the push and
                // pop order must stay paired.
                dc.Pop();
            }

            dc.Pop();
        }
        #endregion
    }
}
