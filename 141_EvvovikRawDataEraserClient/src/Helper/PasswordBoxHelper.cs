using System.Windows;
using System.Windows.Controls;

namespace Evvovik.RawDataEraser.Client.Helper
{
    /// <summary>
    /// helper class to allow passwordbox to support binding
    /// </summary>
    public abstract class PasswordBoxHelper
    {
        /// <summary>
        /// Registeres the "SetFocus" dependency property
        /// within the passwordbox.
        /// </summary>
        public static readonly DependencyProperty SetFocusProperty = DependencyProperty.RegisterAttached("SetFocus", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, HandleSetFocusChanged));

        /// <summary>
        /// Gets the set focus.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static bool GetSetFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SetFocusProperty);
        }
        /// <summary>
        /// Sets the set focus.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetSetFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SetFocusProperty, value);
        }
        /// <summary>
        /// Handles the set focus changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void HandleSetFocusChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            // Attaching this to any element other than a PasswordBox does nothing.
            PasswordBox passwordBox = d as PasswordBox;
            if (passwordBox == null)
                return;
            if (!(e.NewValue is bool))
                return;
            // Only the change to true acts; setting false leaves focus where it is, and setting
            // true again without a false in between raises no change.
            if ((bool)e.NewValue)
            {
                passwordBox.Focus();
                // Selects any text already there so typing replaces it instead of adding to it.
                passwordBox.SelectAll();
            }
        }
    }
}
