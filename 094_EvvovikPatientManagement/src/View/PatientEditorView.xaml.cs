using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Fundamentals.UI.Controls;
using Evvovik.PatientManagement.ViewModel;

namespace Evvovik.PatientManagement.View
{
    /// <summary>
    /// This is the Standard View for PatientEditor
    /// </summary>
    public partial class PatientEditorView
    {
        public PatientEditorView()
        {
            InitializeComponent();
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if((bool)eventArgs.NewValue)
            {
                // Noone else seems to scroll to the top - therefore we do :-)
                sclvwiPART.ScrollToHome();
                // Each time the editor is shown, typing starts in the last name field.
                Keyboard.Focus(LastNameInput);
            }
        }

        private bool IsEscapeSequence(char c)
        {
            return char.IsControl(c);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs eventArgs)
        {
            // Restrict pasting to exclude control characters.

            if (!eventArgs.SourceDataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                return;
            }

            string pastedText = eventArgs.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (string.IsNullOrEmpty(pastedText))
            {
                return;
            }

            char[] pastedChars = pastedText.ToCharArray();

            // Keep only characters that are not control characters
            string validText = string.Join(string.Empty, pastedChars.Where(c => !IsEscapeSequence(c)));

            // Cancel the event
            eventArgs.Handled = true;
            // Both are needed so the default paste does not insert the unfiltered text as well as
            // the text set below.
            eventArgs.CancelCommand();

            var tb = sender as TextBox;

            // Remove text after the caret if text has to be replaced
            int posCaret = tb.CaretIndex;
            if (posCaret > -1)
            {
                // The selection starting at the caret is dropped, so pasting replaces it.
                string strPreCaretText = tb.Text.Substring(0, tb.CaretIndex);
                string strPostCaretText = string.Empty;
                int nCaretEndPos = tb.CaretIndex + tb.SelectionLength;
                if (nCaretEndPos < tb.Text.Length)
                {
                    strPostCaretText = tb.Text.Substring(tb.CaretIndex + tb.SelectionLength);
                }

                // Shorten remaining characters to restrict to max length
                if (tb.MaxLength > 0 && strPreCaretText.Length + validText.Length + strPostCaretText.Length > tb.MaxLength)
                {
                    // For example, with MaxLength 10, 4 characters before the caret and 3 after,
                    // only the first 3 pasted characters are kept. Math.Max keeps the length at 0
                    // when the existing text alone already fills the box.
                    validText = validText.Substring(0, Math.Max(tb.MaxLength - strPreCaretText.Length - strPostCaretText.Length, 0));
                }

                // Add valid pasted characters after non-replaced characters prior to caret
                tb.Text = string.Join(string.Empty, new[] { strPreCaretText, validText, strPostCaretText });

                // Update the caret position to the end of the pasted text
                tb.CaretIndex = posCaret + validText.Length;
            }
            else
            {
                // Shorten pasted characters to restrict to max length
                if (tb.MaxLength > 0 && validText.Length > tb.MaxLength)
                {
                    validText = validText.Substring(0, tb.MaxLength);
                }

                // Replace the text with the valid pasted characters
                tb.Text = validText;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs eventArgs)
        {
            // The keyboard state is queried because while Alt is held WPF reports Key.System in
            // the event instead of F4.
            if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && (Keyboard.IsKeyDown(Key.F4)))
            {
                // Marking the key as handled in the preview stage keeps Alt+F4 from reaching any
                // further key handling.
                eventArgs.Handled = true;
            }
        }

        private void OnPastingOther(object sender, DataObjectPastingEventArgs eventArgs)
        {
            // Restrict pasting to exclude control characters.

            if (!eventArgs.SourceDataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                return;
            }

            string pastedText = eventArgs.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (string.IsNullOrEmpty(pastedText))
            {
                return;
            }

            if (!(sender is TextBox tb))
            {
                return;
            }

            // Cancel the event
            eventArgs.Handled = true;
            eventArgs.CancelCommand();

            char[] pastedChars = pastedText.ToCharArray();

            // Keep only characters that are not control characters
            string validText = string.Join(string.Empty, pastedChars.Where(c => !IsEscapeSequence(c)));

            // Remove text after the caret if text has to be replaced
            int posCaret = tb.CaretIndex;
            if (posCaret > -1)
            {
                string strPreCaretText = tb.Text.Substring(0, tb.CaretIndex);
                string strPostCaretText = tb.Text.Substring(tb.CaretIndex + tb.SelectionLength);

                // Shorten remaining characters to restrict to max length
                if (tb.MaxLength > 0 && strPreCaretText.Length + validText.Length + strPostCaretText.Length > tb.MaxLength)
                {
                    // The same limit as in OnPasting: the pasted part gets only the room left by
                    // the text around the selection.
                    validText = validText.Substring(0, Math.Max(tb.MaxLength - strPreCaretText.Length - strPostCaretText.Length, 0));
                }

                // Add valid pasted characters after non-replaced characters prior to caret
                tb.Text = string.Join(string.Empty, new[] { strPreCaretText, validText, strPostCaretText });

                // Update the caret position to the end of the pasted text
                tb.CaretIndex = posCaret + validText.Length;
            }
            else
            {
                // Shorten pasted characters to restrict to max length
                if (tb.MaxLength > 0 && validText.Length > tb.MaxLength)
                {
                    validText = validText.Substring(0, tb.MaxLength);
                }

                // Replace the text with the valid pasted characters
                tb.Text = validText;
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs eventArgs)
        {
            // Reject input that contains control characters.
            char[] inputChars = eventArgs.Text.ToCharArray();

            for (int posInputChar = 0; posInputChar < inputChars.Length; posInputChar++)
            {
                char inputChar = inputChars[posInputChar];

                if (IsEscapeSequence(inputChar))
                {
                    // No sequence with escape character has been sent in Text_Input Event -
                    // therefore cancel silently.
                    eventArgs.Handled = true;
                }
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs eventArgs)
        {
            var temporaryTextBox = sender as TextBox;

            if (temporaryTextBox != null)
            {
                if (!string.IsNullOrEmpty(temporaryTextBox.Text))
                {
                    // Leading and trailing whitespace is removed from both ends.
                    temporaryTextBox.Text = temporaryTextBox.Text.Trim();
                }

                return;
            }

            // The only other sender handled here is the birth date picker.
            if (!(sender is CustomDatePicker customDatePicker))
            {
                return;
            }

            // While the drop-down is open, focus has moved into the calendar popup rather than
            // away from the picker, so the text is left untouched.
            if (customDatePicker.IsDropDownOpen)
            {
                return;
            }

            // When DataContext is not a PatientEditorViewModel, the picker ends up empty.
            string birthDate = (this.DataContext is PatientEditorViewModel patientEditorViewModel) ? patientEditorViewModel.BirthDate : null;

            // Setting Text to the value it already holds raises no change, so clearing it first
            // forces the picker to re-parse and redisplay the view model's birth date, discarding
            // whatever was typed.
            customDatePicker.Text = string.Empty;
            customDatePicker.Text = birthDate;
        }

        private void OnCardIdLostFocus(object sender, RoutedEventArgs eventArgs)
        {
            if (sender is TextBox temporaryTextBox)
            {
                if (!string.IsNullOrEmpty(temporaryTextBox.Text))
                {
                    // An empty array makes TrimEnd strip trailing whitespace only, so any leading
                    // characters of the card ID are kept as entered.
                    temporaryTextBox.Text = temporaryTextBox.Text.TrimEnd(new char[0]);
                }
            }
        }
    }
}
