/*
 * Code-behind for the raster image export configuration control; it binds the given view model as
 * its data context.
 */
using System.Windows.Controls;

namespace Evvovik.ExportModule.RasterImageExport.Controls
{
    /// <summary>
    /// Interaktionslogik für RasterImageExportConfigView.xaml
    /// </summary>
    public partial class RasterImageExportConfigView : UserControl
    {
        public RasterImageExportConfigView(RasterImageExportConfigViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
