/*
 * Restricts typing in a text box to input that still parses as a number in the current culture.
 * Each keystroke is rejected unless the text it would produce parses.
 */
namespace VelnoLin.Fundamentals.UI.Controls.PotiButton
{
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class PotiSliderTextBox : TextBox
    {
        private void HandlePreviewTextInput(object sender, TextCompositionEventArgs textEventArgs)
        {
            if (textEventArgs is null)
            {
                return;
            }

            var inputChar = textEventArgs.Text;
            if (inputChar == "\r") // Return/Enter
            {
                Focus();
            }

            // The candidate text replaces the selection with the typed text, for example "15" with
            // "5" selected plus "0" gives "10".
            var currentText = Text;
            currentText = currentText.Remove(SelectionStart, SelectionLength);
            currentText = currentText.Insert(SelectionStart, inputChar);

            // A lone minus sign is allowed so a negative number can be started.
            if (currentText == "-")
            {
                return;
            }

            // A rejected keystroke is marked handled so it never reaches the text.
            if (!double.TryParse(currentText, NumberStyles.Number, CultureInfo.CurrentCulture, out _))
            {
                textEventArgs.Handled = true;
                return;
            }

            // "12 " parses and trims clean, but any space left inside the trimmed text is
            // rejected.
            if (currentText.Trim().Contains(" ")) // Space has to be trailing to be acceptable.
            {
                textEventArgs.Handled = true;
            }
        }
    }
}
