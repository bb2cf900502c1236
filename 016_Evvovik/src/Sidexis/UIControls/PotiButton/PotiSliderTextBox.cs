/*
 * Filters typed input so that the text box keeps only edits that still parse as a number in the
 * current culture. Each keystroke is applied to a copy of the text, replacing the selection, and
 * the input is swallowed if the result fails that check.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Sidexis.UIControls.PotiButton
{
  using System.Windows;

  public class PotiSliderTextBox : TextBox
  {
    public PotiSliderTextBox()
    {
      this.PreviewTextInput += this.HandlePreviewTextInput;
    }

    private void HandlePreviewTextInput(object sender, TextCompositionEventArgs textEventArgs)
    {
      if (textEventArgs == null)
      {
        return;
      }

      string enteredText = textEventArgs.Text;
      // Enter moves focus to this box itself.
      if (enteredText == "\r")
      {
        this.Focus();
      }

      var stringBuilder = this.Text;
      stringBuilder = stringBuilder.Remove(this.SelectionStart, this.SelectionLength);
      stringBuilder = stringBuilder.Insert(this.SelectionStart, enteredText);

      // A lone minus sign cannot be parsed yet but starts a negative number, so it is let through.
      if (stringBuilder.Equals("-"))
      {
        return;
      }

      double result;
      // The extra check rejects any space left inside the trimmed text, such as "1 2", even where
      // the culture's number parsing would accept it.
      if (!double.TryParse(stringBuilder, NumberStyles.Number, CultureInfo.CurrentCulture, out result) || stringBuilder.Trim().Contains(" "))
      {
        textEventArgs.Handled = true;
      }
    }
  }
}
