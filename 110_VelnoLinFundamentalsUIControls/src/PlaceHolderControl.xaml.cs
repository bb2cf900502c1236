/*
 * A WPF control exposing one string dependency property, Text, with its appearance supplied by a
 * theme style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class PlaceHolderControl : Control
    { 
        public static readonly DependencyProperty TextProperty;

        static PlaceHolderControl()
        {
            // Text defaults to null until set, either through a binding or through the wrapper
            // property.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PlaceHolderControl), new PropertyMetadata(null));
            // Makes WPF look up this control's default style under its own type rather than under
            // Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlaceHolderControl), new FrameworkPropertyMetadata(typeof(PlaceHolderControl)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

    }
}
