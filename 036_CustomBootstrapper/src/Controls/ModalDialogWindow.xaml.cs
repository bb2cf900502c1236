/*
 * Shows any given UI element as the entire content of a window built from its XAML markup.
 */
using System.Windows;

namespace CustomBootstrapper.Controls
{
    /// <summary>
    /// Interaction logic for ModalDialogWindow.xaml
    /// </summary>
    public partial class ModalDialogWindow
    {
        public ModalDialogWindow(UIElement dialog)
        {
            InitializeComponent();
            Content = dialog;
        }
    }
}
