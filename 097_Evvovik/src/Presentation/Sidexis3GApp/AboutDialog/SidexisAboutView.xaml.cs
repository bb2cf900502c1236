/*
 * WPF user control whose typed ViewModel property reads and writes its DataContext.
 */
namespace Evvovik.Presentation.Sidexis3GApp.AboutDialog
{
    using System.Windows.Controls;

    public partial class SidexisAboutView: UserControl
    {
        public SidexisAboutView()
        {
            InitializeComponent();
        }

        public SidexisAboutViewModel ViewModel {
            // Returns null when DataContext is unset or holds another type.
            get { return DataContext as SidexisAboutViewModel; }
            set { DataContext = value; }
        }
    }
}
