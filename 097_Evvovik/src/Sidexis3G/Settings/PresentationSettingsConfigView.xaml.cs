/*
 * Code-behind for a settings view that keeps the view model it is given and makes it the data
 * context, so the XAML bindings resolve against it.
 */
using System.Windows.Controls;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;

namespace Sidexis3G.Settings
{
    /// <summary>
    ///     Interaction logic for PresentationSettingsConfigView.xaml
    /// </summary>
    public partial class PresentationSettingsConfigView : UserControl, IPresentationSettingsConfigView
    {
        private IPresentationSettingsConfigViewModel _viewModel;

        public PresentationSettingsConfigView()
        {
            InitializeComponent();
        }

        public IPresentationSettingsConfigViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                // Because the data context is set here, the view's bindings move to each newly
                // assigned view model.
                DataContext = _viewModel;
            }
        }
    }
}
