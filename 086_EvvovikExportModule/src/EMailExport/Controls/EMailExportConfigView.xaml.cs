/*
 * Code-behind for a WPF control that loads its XAML content, then sets the given configuration
 * view model as its data context.
 */
using System.Windows.Controls;

namespace Evvovik.ExportModule.EMailExport.Controls
{
    public partial class EMailExportConfigView : UserControl
    {
        public EMailExportConfigView(EMailExportConfigViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
