/*
 * A radio button that shows an icon beside its content, with placement, icon size and brush held
 * as dependency properties registered in the static constructor. A change to IconSource runs a
 * callback that works out IconBrush through IconBrushHelper, so IconBrush follows IconSource;
 * clearing IconSource clears the brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Fundamentals.UI.Controls.Helper;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class IconRadioButton : RadioButton, IIconContentControl
    {
        public static readonly DependencyProperty ContentPlacementProperty;
        public static readonly DependencyProperty IconHeightProperty;
        public static readonly DependencyProperty IconWidthProperty;
        public static readonly DependencyProperty IconBrushProperty;

        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public static readonly DependencyProperty IconSourceProperty;

        static IconRadioButton()
        {
            // Until content is set, the button shows the class name as its text, the string nameof
            // yields.
            ContentProperty.OverrideMetadata(typeof(IconRadioButton), new FrameworkPropertyMetadata(nameof(IconRadioButton)));
            // Makes style lookup use this type, so a theme style keyed on IconRadioButton supplies
            // the template instead of the RadioButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconRadioButton), new FrameworkPropertyMetadata(typeof(IconRadioButton)));

            // Content placement defaults to Dock.Right and the icon to 24 by 24; the template
            // decides how these values are laid out.
            ContentPlacementProperty = DependencyProperty.Register("ContentPlacement", typeof(Dock), typeof(IconRadioButton), new PropertyMetadata(Dock.Right));
            IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(IconRadioButton), new PropertyMetadata(24d));
            IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(IconRadioButton), new PropertyMetadata(24d));
            IconBrushProperty = DependencyProperty.Register("IconBrush", typeof(Brush), typeof(IconRadioButton), new PropertyMetadata(null));
            IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(IconRadioButton), new PropertyMetadata(null, HandleIconSourceChanged));
        }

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
        /// ImageSourceConverter lets XAML give IconSource as a string, such as an image path.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        private static void HandleIconSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // The static callback receives its owner only as a DependencyObject, so the type check
            // comes before the instance hook.
            if (dependencyObject is IconRadioButton uiControl)
                uiControl.OnIconSourceChanged();
        }

        protected virtual void OnIconSourceChanged()
        {
            if (IconSource is null)
            {
                IconBrush = null;
                return;
            }

            // If the helper reports failure, IconBrush keeps its earlier value, including one set
            // directly.
            if (IconBrushHelper.TryGetIconBrush(this, IconSource, out Brush brush))
                IconBrush = brush;
        }
    }
}
