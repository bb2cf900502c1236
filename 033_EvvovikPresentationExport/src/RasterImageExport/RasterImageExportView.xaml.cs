/*
 * Hosts the main raster export content, bound to its view model, and names the settings category
 * it prefers.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public partial class RasterImageExportView : UserControl, IPreferredSettings
    {
        public RasterImageExportView(RasterImageExportViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        public string PreferredCategory()
        {
            return "UiWorkspaceSelect_Output";
        }
    }
}
