/*
 * Code-behind for the export view. It binds the export item chooser view model and reports a
 * preferred settings category.
 */
using System.Windows.Controls;
using Evvovik.ExportModule.ExportItemChooser;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.ExportModule.RasterImageExport.Controls
{
    /// <summary>
    /// Logik für RasterImageExportView.xaml
    /// </summary>
    public partial class RasterImageExportView : UserControl, IPreferredSettings
    {
        public RasterImageExportView(ExportItemChooserViewModel exportItemChooserViewModel)
        {
            DataContext = exportItemChooserViewModel;
            InitializeComponent();
        }

        public string PreferredCategory()
        {
            // IPreferredSettings implementation; always returns this fixed category key.
            return "UiWorkspaceSelect_Output";
        }
    }
}
