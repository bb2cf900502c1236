/*
 * Draws a dashed orange vertical line on top of an adorned element to show a preview insertion
 * position. The constructor fixes the line's top and length and sets the slot width. The OffsetX
 * and InsertionWidth dependency properties decide where the line sits horizontally when the
 * adorner renders.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.TransferFunctionEditor.Views
{
    public class PreviewInsertPositionAdorner : Adorner
    {
        private double _yStart;
        private double _height;

        public static readonly DependencyProperty InsertionWidthProperty = DependencyProperty.Register(nameof(InsertionWidth), typeof(double), typeof(PreviewInsertPositionAdorner),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register(nameof(OffsetX), typeof(double), typeof(PreviewInsertPositionAdorner),
            new PropertyMetadata(0.0)
            );

        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }

        public double InsertionWidth
        {
            get { return (double)GetValue(InsertionWidthProperty); }
            set { SetValue(InsertionWidthProperty, value); }
        }

        public PreviewInsertPositionAdorner(FrameworkElement previewElement, double yStart, double height, double width)
       : base(previewElement)
        {
            _height = height;
            _yStart = yStart;
            InsertionWidth = width;
            // Width is copied from InsertionWidth only here, so later changes to InsertionWidth do
            // not resize the adorner.
            Width = InsertionWidth;
            // Mouse input over the adorner goes to the elements underneath instead of being caught
            // by the line.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen linePen = new Pen(new SolidColorBrush(Color.FromRgb(255, 150, 0)), 2)
            {
                DashStyle = DashStyles.Dash
            };
            // The line runs down the middle of the insertion slot from _yStart to _yStart +
            // _height. For example, OffsetX 100 and width 20 put it at x = 110.
            drawingContext.DrawLine(linePen, new Point(OffsetX + InsertionWidth / 2, _yStart), new Point(OffsetX + InsertionWidth / 2, _yStart + _height));
        }
    }
}
