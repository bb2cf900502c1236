/*
 * Hosts the transfer function editor's WPF view, binds it to the supplied view model, and
 * registers itself as that view model's dialog root.
 */
namespace Evvovik.TransferFunctionEditor.Views {
    /// <summary>
    /// TransferFunctionEditorView
    /// </summary>
    public sealed partial class TransferFunctionEditorView : System.Windows.Controls.UserControl {
        
        public TransferFunctionEditorView(Evvovik.TransferFunctionEditor.ViewModels.TransferFunctionEditorViewModel transferFunctionEditorViewModel) {
            this.DataContext = transferFunctionEditorViewModel;
            this.InitializeComponent();
            transferFunctionEditorViewModel.DialogRootElement = this;
            // Marking the tunneling preview double-click as handled here keeps double-clicks from
            // reaching handlers inside this control.
            this.AddHandler(System.Windows.Controls.Control.PreviewMouseDoubleClickEvent, new System.Windows.Input.MouseButtonEventHandler((_, args) => args.Handled = true));
        }
    }
}
