using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using VelnoLin.Fundamentals.UI.Controls.Helper;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// A toggle button showing an icon beside its content. IconSource is turned into IconBrush as in
    /// <see cref="IconRadioButton"/>; the theme style paints IconBrush at IconWidth by IconHeight.
    /// </summary>
    public class IconToggleButton : ToggleButton, IIconContentControl
    {
        public static readonly DependencyProperty ContentPlacementProperty;
        public static readonly DependencyProperty IconHeightProperty;
        public static readonly DependencyProperty IconWidthProperty;
        public static readonly DependencyProperty IconBrushProperty;

        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public static readonly DependencyProperty IconSourceProperty;

        /// <summary>
        /// The defaults are fixed at registration: the icon is 24 by 24, ContentPlacement is
        /// Dock.Right, and there is no brush or source.
        /// </summary>
        static IconToggleButton()
        {
            // Without this the control takes ToggleButton's style, and none of the Icon properties
            // are painted.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconToggleButton), new FrameworkPropertyMetadata(typeof(IconToggleButton)));

            ContentPlacementProperty = DependencyProperty.Register("ContentPlacement", typeof(Dock), typeof(IconToggleButton), new PropertyMetadata(Dock.Right));
            IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(IconToggleButton), new PropertyMetadata(24d));
            IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(IconToggleButton), new PropertyMetadata(24d));
            IconBrushProperty = DependencyProperty.Register("IconBrush", typeof(Brush), typeof(IconToggleButton), new PropertyMetadata(null));
            // Only IconSource has a change callback. An IconBrush set directly stays until
            // IconSource changes.
            IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(IconToggleButton), new PropertyMetadata(null, HandleIconSourceChanged));
        }

        /// <summary>
        /// XAML and bindings set these values through the registered names and bypass the wrappers,
        /// so logic must not go in the setters.
        /// </summary>
        public Dock ContentPlacement
        {
            get => (Dock)GetValue(ContentPlacementProperty);
            set => SetValue(ContentPlacementProperty, value);
        }

        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public Brush IconBrush
        {
            get => (Brush)GetValue(IconBrushProperty);
            set => SetValue(IconBrushProperty, value);
        }

        /// <summary>
        /// The converter lets XAML give IconSource as a string path.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        /// <summary>
        /// PropertyMetadata needs a static callback. It forwards to the virtual hook so that
        /// derived controls can change how the brush is made.
        /// </summary>
        private static void HandleIconSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is IconToggleButton uiControl)
                uiControl.OnIconSourceChanged();
        }

        protected virtual void OnIconSourceChanged()
        {
            // Clearing the source also clears the brush; a source without a URI keeps the brush.
            if (IconSource is null)
            {
                IconBrush = null;
                return;
            }

            // When no brush can be made, the previous brush stays, so the old icon is still shown.
            if (IconBrushHelper.TryGetIconBrush(this, IconSource, out Brush brush))
                IconBrush = brush;
        }
    }
}
