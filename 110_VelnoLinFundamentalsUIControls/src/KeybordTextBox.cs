using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Text box for keyboard entry in the tool panels. Its only caller names it in XAML and uses
    /// nothing beyond what a TextBox offers, so it keeps the TextBox look and behaviour.
    /// </summary>
    public class KeybordTextBox : TextBox
    {
    }
}
