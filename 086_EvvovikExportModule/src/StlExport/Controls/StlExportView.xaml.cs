/*
 * Code-behind of the STL export view, bound to the export item chooser view model.
 */
using Evvovik.ExportModule.ExportItemChooser;
using VelnoLin.Shell.Contracts.Settings;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.ExportModule.StlExport.Controls
{
    public partial class StlExportView : UserControl, IPreferredSettings
    {
        public StlExportView(ExportItemChooserViewModel exportItemChooserViewModel)
        {
            DataContext = exportItemChooserViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Returns a fixed settings category key for IPreferredSettings, whatever the view's state.
        /// </summary>
        public string PreferredCategory()
        {
            return "UiWorkspaceSelect_Output";
        }
    }
}
