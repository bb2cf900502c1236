/*
 * Code-behind that binds the given view model and names the settings category the view prefers.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.ExportModule.ExportOverview
{
    public partial class ExportOverviewView : UserControl, IPreferredSettings
    {
        public ExportOverviewView(ExportOverviewViewModel viewOverviewViewModel)
        {
            // Assigned before InitializeComponent, so the markup's bindings already see the view
            // model.
            DataContext = viewOverviewViewModel;

            InitializeComponent();
        }

        public string PreferredCategory()
        {
            return "UiWorkspaceSelect_Output";
        }
    }
}
