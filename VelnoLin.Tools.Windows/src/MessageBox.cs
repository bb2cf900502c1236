using System.Windows;

namespace VelnoLin.Tools.Windows
{
    /// <summary>
    /// Shows the application's standard message boxes.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// Shows <paramref name="message"/> as an error with an OK button and waits until the user closes it.
        /// </summary>
        public static void ShowErrorMessage(string message, string caption)
        {
            System.Windows.MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
