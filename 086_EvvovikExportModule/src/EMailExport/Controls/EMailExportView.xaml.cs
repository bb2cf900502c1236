/*
 * Code-behind for a WPF control that loads its XAML content, uses the passed item chooser view
 * model as its data context, and reports a settings category.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.ExportModule.ExportItemChooser;

namespace Evvovik.ExportModule.EMailExport.Controls
{
    public partial class EMailExportView : UserControl, IPreferredSettings
    {
        public EMailExportView(ExportItemChooserViewModel exportItemChooserViewModel)
        {
            InitializeComponent();
            DataContext = exportItemChooserViewModel;
        }

        public string PreferredCategory()
        {
            // Constant key, so every instance reports the same category.
            return "UiWorkspaceSelect_Output";
        }
    }
}
