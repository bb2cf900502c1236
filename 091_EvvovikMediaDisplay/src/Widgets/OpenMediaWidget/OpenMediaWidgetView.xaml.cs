#region Using Directives

using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

#endregion

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{

    public partial class OpenMediaWidgetView : IWidgetView
    {
        /// <summary>
        /// The view model the factory hands over is the data context; the control shows its OpenMediaViewModel.
        /// </summary>
        public OpenMediaWidgetView(OpenMediaWidgetViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        public IWidgetViewModel ViewModel { get; set; }
    }
}
