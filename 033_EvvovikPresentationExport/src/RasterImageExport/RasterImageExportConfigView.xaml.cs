/*
 * Hosts a XAML user control whose bindings resolve against the supplied view model, which is
 * assigned before the markup loads.
 */
using System.Windows.Controls;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public partial class RasterImageExportConfigView : UserControl
    {
        public RasterImageExportConfigView(RasterImageExportConfigViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
