using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts
{
    /// <summary>
    /// Look-ups in the visual tree and on the keyboard focus.
    /// </summary>
    public static class VisualHelpers
    {
        /// <summary>
        /// The first descendant of <paramref name="parent"/> of type <typeparamref name="T"/>,
        /// searched depth first in the visual tree; null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    return found;
                }

                T descendant = FindChild<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        /// <summary>
        /// True when the element with the keyboard focus takes text input (a text box, password
        /// box or editable combo box), so typed keys belong to it and not to keyboard commands.
        /// </summary>
        public static bool IsInputFieldFocussed()
        {
            IInputElement focused = Keyboard.FocusedElement;
            return focused is TextBoxBase
                || focused is PasswordBox
                || (focused is ComboBox comboBox && comboBox.IsEditable);
        }
    }
}
