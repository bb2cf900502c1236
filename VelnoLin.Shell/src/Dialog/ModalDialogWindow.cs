using System.Windows;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// The window the dialog service shows its dialogs in, always modally (ShowDialog). Other
    /// components recognise an open modal dialog by this type, e.g. to ignore keyboard shortcuts
    /// while one is shown.
    /// </summary>
    public class ModalDialogWindow : Window
    {
    }
}
