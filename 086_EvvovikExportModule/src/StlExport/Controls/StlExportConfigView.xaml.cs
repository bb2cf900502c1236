/*
 * Code-behind for the STL export settings view, which binds it to the supplied view model before
 * loading the XAML.
 */
using Evvovik.Export.Resources.Properties;
using System.Windows.Controls;

namespace Evvovik.ExportModule.StlExport.Controls
{
    public partial class StlExportConfigView : UserControl
    {
        public StlExportConfigView(StlExportConfigViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
