namespace Evvovik.Exposure.Client.Viewsets.Configuration
{
    /// <summary>
    /// The settings page of the viewset exposure.
    /// </summary>
    public partial class ViewsetConfigView
    {
        public ViewsetConfigView(ViewsetConfigViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public ViewsetConfigViewModel ViewModel => DataContext as ViewsetConfigViewModel;
    }
}
