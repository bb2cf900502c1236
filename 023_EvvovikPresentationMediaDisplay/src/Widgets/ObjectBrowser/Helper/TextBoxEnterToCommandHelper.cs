using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Helper
{
    /// <summary>
    /// Attached properties that let a TextBox run a command on Enter and restore its text on
    /// Escape. Both switches use the same key and focus handlers.
    /// </summary>
    public static class TextBoxEnterToCommandHelper
    {
        /// <summary>
        /// Binable command which will be executed.
        /// </summary>
        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.RegisterAttached("EnterCommand", typeof(ICommand), typeof(TextBoxEnterToCommandHelper), new PropertyMetadata());

        public static void SetEnterCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(EnterCommandProperty, value);
        }
        public static ICommand GetEnterCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(EnterCommandProperty);
        }

        /// <summary>
        /// Activate the set of 'Restore last value during escape input' feature.
        /// </summary>
        public static readonly DependencyProperty CancelOnEscapeEnabledProperty =
            DependencyProperty.RegisterAttached("CancleOnEscapeEnabled", typeof(bool), typeof(TextBoxEnterToCommandHelper),
            new PropertyMetadata(false, HandleCancelOnEscapeChanged));

        public static void SetCancelOnEscapeEnabled(UIElement element, bool value)
        {
            element.SetValue(CancelOnEscapeEnabledProperty, value);
        }
        public static bool GetCancelOnEscapeEnabled(UIElement element)
        {
            return (bool)element.GetValue(CancelOnEscapeEnabledProperty);
        }

        ///
        /// <summary>
        ///     Activate the set of 'Intercept the enter key.'
        /// </summary>
        ///
        public static readonly DependencyProperty CatchEnterEnabledProperty =
            DependencyProperty.RegisterAttached("CatchEnterEnabled", typeof(bool), typeof(TextBoxEnterToCommandHelper), new PropertyMetadata(false, HandleCatchEnterEnabledChanged));

        ///
        /// <summary>
        ///     Set CatchEnterEnabledProperty.
        /// </summary>
        /// 
        /// <param name="element">
        ///     Element to set flag.
        /// </param>
        /// <param name="value">
        ///     Flag value.
        /// </param>
        ///
        public static void SetCatchEnterEnabled(UIElement element, bool value)
        {
            element.SetValue(CatchEnterEnabledProperty, value);
        }

        ///
        /// <summary>
        ///     Get CatchEnterEnabledProperty.
        /// </summary>
        /// 
        /// <param name="element">
        ///     Element.
        /// </param>
        /// <returns>
        ///     CatchEnterEnabledProperty.
        /// </returns>
        ///
        public static bool GetCatchEnterEnabled(UIElement element)
        {
            return (bool)element.GetValue(CatchEnterEnabledProperty);
        }

        /// <summary>
        /// The text box stores here if it saves last value during input with esacpe.
        /// </summary>
        static readonly DependencyProperty BackupValueForEscapeProperty =
            DependencyProperty.RegisterAttached("BackupValueForEscape", typeof(string), typeof(TextBoxEnterToCommandHelper), new PropertyMetadata(null));

        static void SetBackupValueForEscape(UIElement element, string value)
        {
            element.SetValue(BackupValueForEscapeProperty, value);
        }
        static string GetBackupValueForEscape(UIElement element)
        {
            return (string)element.GetValue(BackupValueForEscapeProperty);
        }

        ///
        /// <summary>
        ///     Handler for catch return key process.
        /// </summary>
        /// 
        /// <param name="d">
        ///     Callback source.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        ///
        static void HandleCatchEnterEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
                return;

            if (!(e.NewValue is bool))
                return;

            // Removing first keeps the handlers from being attached twice when the flag is set
            // again, since AddHandler does not dedupe.
            WeakEventManager<TextBox, KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);
            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            //Add things.
            if ((bool)(e.NewValue))
            {
                // Weak handlers let the text box be collected without this static class keeping it
                // alive.
                WeakEventManager<TextBox, KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);
                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        ///
        /// <summary>
        ///     Return key detected, send command.
        /// </summary>
        /// 
        /// <param name="sender">
        ///     Event sender.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        ///
        static void HandleKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            if (e.Key == Key.Return && GetCatchEnterEnabled(textBox))
            {
                // The binding is pushed to its source before the command runs, so the command sees
                // the typed text even when the binding updates on lost focus.
                var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                var command = GetEnterCommand(textBox);
                // The command gets a null parameter and is skipped when CanExecute returns false.
                if (command != null
                    && command.CanExecute(null))
                    command.Execute(null);

                // Enter is marked handled even with no command, so it never reaches a default
                // button or parent.
                e.Handled = true;
            }

            //Cancel on escape pressed.
            if ((e.Key == Key.Escape) && GetCancelOnEscapeEnabled(textBox))
            {
                if (GetCancelOnEscapeEnabled(textBox))
                {
                    // Restores the text from when focus was gained; before any focus the backup is
                    // null.
                    textBox.Text = GetBackupValueForEscape(textBox);
                }
                e.Handled = true;
            }
        }

        ///
        /// <summary>
        ///     Handler for cancle on escape process.
        /// </summary>
        /// 
        /// <param name="d">
        ///     Callback source.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        ///
        static void HandleCancelOnEscapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
                return;

            if (!(e.NewValue is bool))
                return;

            WeakEventManager<TextBox, KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);
            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            //Add things.
            if ((bool)(e.NewValue))
            {
                WeakEventManager<TextBox, KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);
                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        ///
        /// <summary>
        ///     In cancle on escape mode we store text entered when focus gets.
        /// </summary>
        /// 
        /// <param name="sender">
        ///     Event sender.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        ///
        static void HandleGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            // The backup is taken on every focus gain, so Escape reverts only edits made since the
            // last focus.
            if (GetCancelOnEscapeEnabled(textBox))
            {
                SetBackupValueForEscape(textBox, textBox.Text);
            }
        }
    }
}
