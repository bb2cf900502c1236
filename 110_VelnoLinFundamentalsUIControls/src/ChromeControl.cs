/*
 * Adds a CornerRadius dependency property to a button, defaulting to 2 on every corner, so styles
 * and templates can bind to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class ChromeControl : Button
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius",
                typeof(CornerRadius),
                typeof(ChromeControl),
                new PropertyMetadata(new CornerRadius(2)));

        public CornerRadius CornerRadius
        {
            // The wrappers only forward to GetValue and SetValue, so values set through bindings
            // or styles behave the same.
            get => (CornerRadius) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
