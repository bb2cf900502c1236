using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// A textbox that carries a watermark.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        /// <summary>
        /// Dependency property for <see cref="Watermark"/>.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null));

        /// <summary>
        /// The watermark of the textbox
        /// </summary>
        public string Watermark
        {
            // The value lives in the dependency property, so styles, bindings and the control
            // template can supply or read it. It defaults to null, which leaves no hint set.
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Initializes the static members of this class
        /// </summary>
        static WatermarkTextBox() => DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
    }
}
