/*
 * Code-behind for the home screen view: it loads the XAML layout, then binds the view to the
 * injected view model.
 */
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.HomeScreen
{
    /// <summary>
    /// Interaction logic for HomeScreenView.xaml
    /// </summary>
    public partial class HomeScreenView : UserControl
    {
        public HomeScreenView(HomeScreenViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
