/*
 * Attached SetFocus property that moves keyboard focus into a PasswordBox and selects its contents
 * when the property becomes true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.Helpers
{
    public abstract class FocusSetHelper
    {
        public static readonly DependencyProperty SetFocusProperty =
            DependencyProperty.RegisterAttached("SetFocus", typeof(bool), typeof(FocusSetHelper), new PropertyMetadata(false, HandleSetFocusChanged));

        public static bool GetSetFocus(DependencyObject obj) => (bool)obj.GetValue(SetFocusProperty);

        public static void SetSetFocus(DependencyObject obj, bool value) =>
            obj.SetValue(SetFocusProperty, value);

        /// <summary>
        /// This runs only when the value actually changes, so focusing again needs a change to
        /// false and then back to true. A false value does nothing, and elements other than
        /// PasswordBox are ignored.
        /// </summary>
        private static void HandleSetFocusChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not PasswordBox control)
                return;

            switch (e.NewValue)
            {
                case bool isFocused:
                    if (isFocused)
                    {
                        control.Focus();
                        control.SelectAll();
                    }

                    break;
            }
        }
    }
}
