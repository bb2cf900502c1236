using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Views
{
    public partial class DeviceView
    {
        /// <summary>
        /// Shows the device's own acquisition view over the whole space.
        /// </summary>
        public DeviceView(ProgramViewModel programViewModel)
        {
            InitializeComponent();
            DataContext = programViewModel;
            Content = programViewModel.EmbeddedView;
        }
    }
}
