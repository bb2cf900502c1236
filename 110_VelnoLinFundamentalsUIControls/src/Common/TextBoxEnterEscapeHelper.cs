/*
 * Attached behaviour for WPF text boxes: Enter can push the bound text to its source, and Escape
 * can restore the text the box held when it got keyboard focus, with optional focus clearing after
 * either key. Setting CatchEnterEnabled or CancelOnEscapeEnabled on a TextBox subscribes shared
 * static KeyDown and GotKeyboardFocus handlers, which check the flags on each event. When the last
 * of those two flags goes false, the handlers are unsubscribed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls.Common
{
    public abstract class TextBoxEnterEscapeHelper
    {
        public static readonly DependencyProperty CancelOnEscapeEnabledProperty;
        public static readonly DependencyProperty CatchEnterEnabledProperty;
        public static readonly DependencyProperty ClearFocusOnEnterEscapeProperty;

        /// <summary>
        /// Holds the text captured when the box last gained keyboard focus; it is private, so only
        /// HandleGotFocus writes it and only the Escape branch reads it.
        /// </summary>
        private static readonly DependencyProperty BackupValueForEscapeProperty;

        public static void SetClearFocusOnEnterEscape(DependencyObject element, bool value)
        {
            element.SetValue(ClearFocusOnEnterEscapeProperty, value);
        }

        public static bool GetClearFocusOnEnterEscape(DependencyObject element)
        {
            return (bool)element.GetValue(ClearFocusOnEnterEscapeProperty);
        }

        public static void SetCancelOnEscapeEnabled(UIElement element, bool value)
        {
            element.SetValue(CancelOnEscapeEnabledProperty, value);
        }

        public static bool GetCancelOnEscapeEnabled(UIElement element)
        {
            return (bool)element.GetValue(CancelOnEscapeEnabledProperty);
        }

        public static void SetCatchEnterEnabled(UIElement element, bool value)
        {
            element.SetValue(CatchEnterEnabledProperty, value);
        }

        public static bool GetCatchEnterEnabled(UIElement element)
        {
            return (bool)element.GetValue(CatchEnterEnabledProperty);
        }

        private static void SetBackupValueForEscape(DependencyObject element, object value)
        {
            element.SetValue(BackupValueForEscapeProperty, value);
        }

        private static string GetBackupValueForEscape(DependencyObject element)
        {
            return (string)element.GetValue(BackupValueForEscapeProperty);
        }

        /// <summary>
        /// All flags default to false, so a box does nothing until one is turned on;
        /// ClearFocusOnEnterEscape needs no change callback because HandleKeyDown reads it on each
        /// key press.
        /// </summary>
        static TextBoxEnterEscapeHelper()
        {
            CatchEnterEnabledProperty =
                DependencyProperty.RegisterAttached(
                    "CatchEnterEnabled",
                    typeof(bool),
                    typeof(TextBoxEnterEscapeHelper),
                    new PropertyMetadata(false, HandleCatchEnterEnabledChanged)
                );

            BackupValueForEscapeProperty =
                DependencyProperty.RegisterAttached(
                    "BackupValueForEscape",
                    typeof(string),
                    typeof(TextBoxEnterEscapeHelper),
                    new PropertyMetadata(null)
                );

            ClearFocusOnEnterEscapeProperty =
                DependencyProperty.RegisterAttached(
                    "ClearFocusOnEnterEscape",
                    typeof(bool),
                    typeof(TextBoxEnterEscapeHelper),
                    new PropertyMetadata(false)
                );

            CancelOnEscapeEnabledProperty =
                DependencyProperty.RegisterAttached(
                    "CancelOnEscapeEnabled",
                    typeof(bool),
                    typeof(TextBoxEnterEscapeHelper),
                    new PropertyMetadata(false, HandleCancelOnEscapeChanged)
                );
        }

        /// <summary>
        /// Removing both handlers before adding them keeps a box subscribed at most once however
        /// often either flag toggles. The add runs only if the new value or the other flag is true,
        /// so turning off the last flag leaves the box unsubscribed. Values set on elements that
        /// are not a TextBox are stored but hook nothing.
        /// </summary>
        private static void HandleCatchEnterEnabledChanged(
            object d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is bool))
                return;

            var textBox = d as TextBox;
            if (textBox == null)
                return;

            WeakEventManager<TextBox, KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);

            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            if ((bool)e.NewValue || GetCancelOnEscapeEnabled(textBox))
            {
                WeakEventManager<TextBox, KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);

                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        private static void HandleKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null)
                return;

            DependencyProperty textProperty;
            // One handler serves both flags, so each branch rechecks its own flag; Enter with only
            // CancelOnEscapeEnabled set passes through unhandled.
            if (e.Key == Key.Return && GetCatchEnterEnabled(textBox))
            {
                // A TextBoxWithTrimming is bound through LongTextProperty rather than Text, so the
                // expression is looked up on that property; with no binding there, nothing is
                // pushed, but the key is still marked handled.
                if (textBox is TextBoxWithTrimming)
                {
                    textProperty = TextBoxWithTrimming.LongTextProperty;
                }
                else
                {
                    textProperty = TextBox.TextProperty;
                }

                var bindingExpression =
                    (BindingExpression)textBox.GetBindingExpression(textProperty);
                if (bindingExpression != null)
                {
                    // Commits the edit now instead of waiting for the binding's own update
                    // trigger, such as losing focus.
                    bindingExpression.UpdateSource();
                }

                if (GetClearFocusOnEnterEscape(textBox))
                {
                    Keyboard.ClearFocus();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Escape && GetCancelOnEscapeEnabled(textBox))
            {
                // The backup is captured only on focus while CancelOnEscapeEnabled is true; if the
                // box was already focused when the flag was set, the backup is still the default
                // null.
                textBox.Text = GetBackupValueForEscape(textBox);
                if (GetClearFocusOnEnterEscape(textBox))
                {
                    Keyboard.ClearFocus();
                }

                e.Handled = true;
            }
        }

        private static void HandleCancelOnEscapeChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is bool))
                return;

            var textBox = d as TextBox;
            if (textBox == null)
                return;

            WeakEventManager<TextBox, KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);

            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            if ((bool)e.NewValue || GetCatchEnterEnabled(textBox))
            {
                WeakEventManager<TextBox, KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);

                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        /// <summary>
        /// Runs on every keyboard focus entry, so Escape restores the text from the start of the
        /// current edit, not the first value the box ever showed.
        /// </summary>
        private static void HandleGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null)
                return;

            if (GetCancelOnEscapeEnabled(textBox))
                SetBackupValueForEscape(textBox, textBox.Text);
        }
    }

}
