/*
 * Code-behind for the menu bar control, whose ViewModel property is a typed view over DataContext;
 * setting it asserts the value is not null before assigning.
 */
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    /// <summary>
    /// Interaction logic for MenuBarView.xaml
    /// </summary>
    public partial class MenuBarView : UserControl, IMenuBarView
    {
        public MenuBarView()
        {
            InitializeComponent();
        }

        public IMenuBarViewModel ViewModel
        {
            // Returns null when DataContext holds something other than an IMenuBarViewModel.
            get => DataContext as IMenuBarViewModel;

            set
            {
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }
    }
}
