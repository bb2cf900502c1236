using System.Windows;
using System.Windows.Media;

namespace Evvovik.MediaDisplay.Layout
{
    /// <summary>
    /// Service class that provides the actual rendering behaviour necessary for rendering template previews without using the classic dependency property mechanism or creating additional and possibly oversized type instances.
    /// </summary>
    public abstract class TemplatePreviewRenderer
    {
        /// <summary>
        /// Renders an image source that is supposed to be used as preview image for a specific template layout.
        /// </summary>
        /// <returns>A converted value.</returns>
        public static DrawingImage RenderTemplatePreview()
        {
            // For now, simply render a default preview
            var g = new GeometryGroup();
            // A line of nearly zero length from (1,1), drawn with a 1e-4 pen, adds the point (1,1)
            // to the drawing bounds, which DrawingImage uses for its size and placement.
            g.Children.Add(new LineGeometry(new Point(1.0, 1.0), new Point(1.0001, 1.0001)));

            var drawing = new GeometryDrawing()
            {
                Geometry = g,
                Pen = new Pen(Brushes.Blue, 1e-4),
                Brush = Brushes.Blue
            };

            #region Render Single Item
            // This 40x40 rectangle sets most of the overall bounds, so the wrap layout in the 0..1
            // range appears small beside it.
            var drawing2 = RenderSingleItemLayout(new Rect(0, 0, 40, 40), Brushes.Coral);
            #endregion

            #region Render Second Single Item
            var drawing3 = RenderSingleItemLayout(new Rect(5, 30, 20, 20), Brushes.Coral);
            #endregion

            #region Render Wrapped
            // Seven columns by three rows across a 1 x 0.2 strip starting at y = 0.6.
            var drawing4 = RenderWrapPanelLayout(new Rect(0, 0.6, 1, 0.2), Brushes.Brown, 7, 3);
            #endregion

            var result = new DrawingGroup { Children = { drawing, drawing2, drawing3, drawing4 } };
            return new DrawingImage(result);
        }

        /// <summary>
        /// Renders an item layout with no preset grouping (each item is rendered at the default location).
        /// </summary>
        /// <param name="bounds">The bounds of the item.</param>
        /// <param name="fillBrush">The brush used to fill the item.</param>
        /// <returns>The drawing of the item.</returns>
        private static GeometryDrawing RenderSingleItemLayout(Rect bounds, object fillBrush)
        {
            var result = new GeometryGroup();
            result.Children.Add(new RectangleGeometry(bounds));

            // The cast throws InvalidCastException if fillBrush is not a Brush.
            var drawing = new GeometryDrawing { Brush = (Brush)fillBrush, Geometry = result };
            return drawing;
        }

        /// <summary>
        /// Renders a grid-like layout (columns beside each other, rows one after another, the number of columns / rows is fixed).
        /// </summary>
        /// <param name="bounds">The bounds that identify the available canvas that is to be rendered.</param>
        /// <param name="fillBrush">The brush used to fill the entries.</param>
        /// <param name="colNum">The number of columns.</param>
        /// <param name="rowNum">The number of rows.</param>
        /// <returns>The drawing of the entries.</returns>
        private static GeometryDrawing RenderWrapPanelLayout(Rect bounds, object fillBrush, int colNum, int rowNum)
        {
            // Calculate entry areas
            double w = (bounds.Right - bounds.Left) / colNum;
            // Each entry uses 90% of its cell, which leaves a 10% gap. For example, width 1 with 7
            // columns gives w ≈ 0.1429 and w2 ≈ 0.1286, and height 0.2 with 3 rows gives h ≈
            // 0.0667 and h2 = 0.06.
            double w2 = w * 0.9;
            double h = (bounds.Bottom - bounds.Top) / rowNum;
            double h2 = h * 0.9;

            var result = new GeometryGroup();
            // Columns are the outer loop and rows the inner, so entries are added column by
            // column. The steps add up in floating point, so the count follows from the
            // accumulated x and y, not directly from colNum and rowNum.
            for (double x = bounds.Left; x < bounds.Right; x += w)
                for (double y = bounds.Top; y < bounds.Bottom; y += h)
                {
                    result.Children.Add(new RectangleGeometry(new Rect(x, y, w2, h2)));
                }

            var drawing = new GeometryDrawing { Brush = (Brush)fillBrush, Geometry = result };
            return drawing;
        }
    }
}
