/*
 * Attached properties let a TextBox push its Text binding to the source and run a command on
 * Enter, and on Escape put back the text it held when it last got keyboard focus. Setting either
 * enabling property goes through the same wiring: it removes and then, for true, re-adds weak
 * KeyDown and GotKeyboardFocus handlers, so the same pair is never stacked twice on one box.
 * HandleGotFocus stores the focus-time text in a private attached property, and HandleKeyDown
 * reads it back on Escape. Weak events keep the static handlers from holding the TextBox alive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VelnoLin.Presentation.Common;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Helper
{
    public abstract class TextBoxEnterToCommandHelper
    {
        /// <summary>
        /// Defaults to false. While it is true, Escape restores the text saved at focus and marks
        /// the key handled.
        /// </summary>
        public static readonly DependencyProperty CancelOnEscapeEnabledProperty =
           DependencyProperty.RegisterAttached("CancleOnEscapeEnabled", typeof(bool), typeof(TextBoxEnterToCommandHelper),
           new PropertyMetadata(false, HandleCancelOnEscapeChanged));

        public static readonly DependencyProperty CatchEnterEnabledProperty =
            DependencyProperty.RegisterAttached("CatchEnterEnabled", typeof(bool), typeof(TextBoxEnterToCommandHelper),
            new PropertyMetadata(false, HandleCatchEnterEnabledChanged));

        /// <summary>
        /// Stores a private copy of Text for each box. It stays null until the box gets focus while
        /// cancel-on-Escape is on.
        /// </summary>
        private static readonly DependencyProperty BackupValueForEscapeProperty =
            DependencyProperty.RegisterAttached("BackupValueForEscape", typeof(string), typeof(TextBoxEnterToCommandHelper),
            new PropertyMetadata(null));

        /// <summary>
        /// Runs on Enter with a null parameter, and only if CanExecute(null) is true. When it is
        /// null, Enter just pushes the binding.
        /// </summary>
        public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.RegisterAttached("EnterCommand", typeof(ICommand),
            typeof(TextBoxEnterToCommandHelper), new PropertyMetadata(null));

        public static void SetEnterCommand(DependencyObject element, ICommand value) =>
           element.SetValue(EnterCommandProperty, value);

        public static ICommand GetEnterCommand(DependencyObject element) =>
           (ICommand)element.GetValue(EnterCommandProperty);

        public static void SetCancelOnEscapeEnabled(UIElement element, bool value) => element.SetValue(CancelOnEscapeEnabledProperty, value);

        public static bool GetCancelOnEscapeEnabled(UIElement element) => (bool)element.GetValue(CancelOnEscapeEnabledProperty);

        public static void SetCatchEnterEnabled(UIElement element, bool value) => element.SetValue(CatchEnterEnabledProperty, value);

        public static bool GetCatchEnterEnabled(UIElement element) => (bool)element.GetValue(CatchEnterEnabledProperty);

        private static void SetBackupValueForEscape(object element, object value) => ((DependencyObject)element).SetValue(BackupValueForEscapeProperty, value);

        private static string GetBackupValueForEscape(object element) => (string)((DependencyObject)element).GetValue(BackupValueForEscapeProperty);

        /// <summary>
        /// Targets that are not a TextBox and values that are not bool are ignored.
        /// </summary>
        private static void HandleCatchEnterEnabledChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            TextBox textBox = dependencyObject as TextBox;

            if (textBox == null)
            { return; }

            if (!(args.NewValue is bool))
            { return; }

            WeakEventManager<TextBox, KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);
            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            if ((bool)args.NewValue)
            {
                WeakEventManager<TextBox, KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);
                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        /// <summary>
        /// Both features share this handler, so each branch checks its own property again before
        /// acting.
        /// </summary>
        private static void HandleKeyDown(object sender, object args)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null)
            { return; }

            if (((KeyEventArgs)args).Key == Key.Return)
            {
                if (!GetCatchEnterEnabled(textBox))
                { return; }

                // Pushing Text first lets the command see the typed value, because a TextBox
                // binding updates on LostFocus by default.
                BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);

                if (bindingExpression != null)
                { bindingExpression.UpdateSource(); }

                ICommand command = (ICommand)GetEnterCommand(textBox);

                // Enter is marked handled whether or not a command ran, so it stops here.
                if (command != null)
                {
                    if (command.CanExecute(null))
                    { command.Execute(null); }
                }

                ((KeyEventArgs)args).Handled = true;
            }
            else
            {
                if (((KeyEventArgs)args).Key != Key.Escape)
                { return; }

                if (GetCancelOnEscapeEnabled(textBox))
                {
                    // For example, a box shows "abc" when focused, the user types "abcd" and
                    // presses Escape, and Text goes back to "abc". When the feature is off, Escape
                    // is left unhandled and passes on.
                    textBox.Text = (string)GetBackupValueForEscape(textBox);

                    ((KeyEventArgs)args).Handled = true;
                }
            }
        }

        /// <summary>
        /// Uses the same wiring as HandleCatchEnterEnabledChanged, so either property can install
        /// the shared handlers.
        /// </summary>
        private static void HandleCancelOnEscapeChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            TextBox textBox = dependencyObject as TextBox;

            if (textBox == null)
            { return; }

            if (!(args.NewValue is bool))
            { return; }

            WeakEventManager<TextBox, KeyEventArgs>.RemoveHandler(textBox, "KeyDown", HandleKeyDown);
            WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.RemoveHandler(textBox, "GotKeyboardFocus", HandleGotFocus);

            if ((bool)args.NewValue)
            {
                WeakEventManager<TextBox, KeyEventArgs>.AddHandler(textBox, "KeyDown", HandleKeyDown);
                WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(textBox, "GotKeyboardFocus", HandleGotFocus);
            }
        }

        private static void HandleGotFocus(object sender, object args)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null)
            { return; }

            if (!GetCancelOnEscapeEnabled(textBox))
            { return; }

            // The copy is taken again at every focus, so Escape undoes only the edits made since
            // the box last got focus.
            SetBackupValueForEscape(textBox, textBox.Text);
        }
    }
}
