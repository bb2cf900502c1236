/*
 * A user control whose ViewModel property reads and writes its DataContext. The XAML bindings
 * therefore resolve against the registration view model the controller assigns.
 */
using System.Windows.Controls;

using VelnoLin.Fundamentals.Logging.Contracts;

using Evvovik.Presentation.Sidexis3GApp.Contracts.Registration;

namespace Evvovik.Presentation.Sidexis3GApp.Registration
{
    /// <summary>
    /// Interaction logic for RegistrationView.xaml
    /// </summary>
    public partial class RegistrationView : UserControl
    {
        public RegistrationView(ILoggerService loggerService)
        {
            InitializeComponent();
		}

        public IRegistrationViewModel ViewModel
        {
            // Returns null when DataContext is unset or is not a registration view model.
            get => DataContext as IRegistrationViewModel;
            set => DataContext = value;
        }
    }
}
