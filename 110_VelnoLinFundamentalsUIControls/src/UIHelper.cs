using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Input helpers shared by the controls.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Property-changed handler that switches auto advance on a text box: while the new value
        /// is true, focus moves on to the next control as soon as the text reaches MaxLength.
        /// Elements other than text boxes are left as they are.
        /// </summary>
        public static void AutoAdvance(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBox textBox))
            {
                return;
            }

            textBox.TextChanged -= HandleAutoAdvanceTextChanged;
            if (e.NewValue is bool isEnabled && isEnabled)
            {
                textBox.TextChanged += HandleAutoAdvanceTextChanged;
            }
        }

        private static void HandleAutoAdvanceTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox && textBox.MaxLength > 0 && textBox.Text.Length >= textBox.MaxLength)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
