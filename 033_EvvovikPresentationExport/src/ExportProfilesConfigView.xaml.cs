/*
 * Code-behind for the export profiles configuration control, whose ViewModel property simply reads
 * and writes DataContext, so assigning it sets the binding source.
 */
using System.Windows.Controls;
using Evvovik.Presentation.Export.Contracts;

namespace Evvovik.Presentation.Export
{
    public partial class ExportProfilesConfigView : UserControl, IExportProfilesConfigView
    {
        public ExportProfilesConfigView()
        {
            InitializeComponent();
        }

        public IExportProfilesConfigViewModel ViewModel
        {
            get { return DataContext as IExportProfilesConfigViewModel; }
            set { DataContext = value; }
        }
    }
}
