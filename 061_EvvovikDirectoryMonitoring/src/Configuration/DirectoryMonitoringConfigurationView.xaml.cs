/*
 * WPF user control that binds its XAML to the view model passed to its internal constructor.
 */
using System.Windows.Controls;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    /// <summary>
    /// Interaction logic for DirectoryMonitoringConfigurationView.xaml
    /// </summary>
    public partial class DirectoryMonitoringConfigurationView : UserControl
    {
        internal DirectoryMonitoringConfigurationView(DirectoryMonitoringConfigurationViewModel viewModel)
        {
            // Set before InitializeComponent so that bindings start with the view model already in
            // place.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
