/*
 * Shows a frozen bitmap snapshot of an element as an overlay adorner on that element, drawn at a
 * position set through the OffsetX and OffsetY dependency properties. The constructor captures the
 * snapshot once, using the main window's device scaling, and OnRender then draws that image at the
 * current offsets on each render pass.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.TransferFunctionEditor.Views
{
    public class PresetDragAdorner : Adorner
    {
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register("OffsetX", typeof(double), typeof(PresetDragAdorner), new PropertyMetadata(0.0));

        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register("OffsetY", typeof(double), typeof(PresetDragAdorner), new PropertyMetadata(0.0));

        private ImageSource _previewImage;

        private Rect _renderRectangle;

        public PresetDragAdorner(FrameworkElement previewElement)
            : base(previewElement)
        {
            // Turning off hit testing lets pointer input pass through the overlay to the elements
            // beneath it.
            base.IsHitTestVisible = false;
            SetPreviewElement(previewElement);
        }

        public double OffsetX
        {
            get
            {
                return (double)GetValue(OffsetXProperty);
            }
            set
            {
                SetValue(OffsetXProperty, value);
            }
        }

        public double OffsetY
        {
            get
            {
                return (double)GetValue(OffsetYProperty);
            }
            set
            {
                SetValue(OffsetYProperty, value);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Only the position is refreshed here; the size was fixed when the snapshot was taken.
            _renderRectangle.X = OffsetX;
            _renderRectangle.Y = OffsetY;
            drawingContext.DrawImage(_previewImage, _renderRectangle);
        }

        private static void GetCurrentDpi(out double xPos, out double yPos)
        {
            // Needs the application's main window to be connected to a presentation source.
            Matrix transformToDevice = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
            // Divides 96 by the device transform's scale factors, so an unscaled display (M11 of
            // 1) gives 96.
            xPos = 96.0 / transformToDevice.M11;
            yPos = 96.0 / transformToDevice.M22;
        }

        private void SetPreviewElement(FrameworkElement element)
        {
            GetCurrentDpi(out var xPos, out var yPos);
            Rect descendantBounds = VisualTreeHelper.GetDescendantBounds(element);
            // Pixel size is the element's actual size scaled by xPos/96 and truncated, so a
            // 200-wide element at 96 gives 200 pixels.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)(element.ActualWidth * xPos / 96.0), (int)(element.ActualHeight * yPos / 96.0), (int)xPos, (int)yPos, PixelFormats.Pbgra32);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // The brush fills a rectangle at the origin sized to the descendant bounds, so the
                // content lands at the bitmap's top-left corner.
                drawingContext.DrawRectangle(new VisualBrush(element), null, new Rect(default(Point), descendantBounds.Size));
            }
            renderTargetBitmap.Render(drawingVisual);
            _previewImage = renderTargetBitmap;
            renderTargetBitmap.Freeze();
            // Width and Height of the image are in device-independent units; X and Y are
            // overwritten on each render.
            _renderRectangle = new Rect(OffsetX, OffsetY, _previewImage.Width, _previewImage.Height);
            InvalidateMeasure();
        }
    }
}
