/*
 * Plug-in settings page; the DataContext is set before InitializeComponent, so the bindings find
 * the view model as the XAML loads.
 */
using System.Windows.Controls;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    /// <summary>
    /// Interaction logic for ExportPluginSettingsView.xaml
    /// </summary>
    public partial class ExportPluginSettingsView : UserControl
    {
        public ExportPluginSettingsView(ExportPluginSettingsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
