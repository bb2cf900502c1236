/*
 * Adapts a startup settings view model to the shell's settings page contract. The constructor
 * binds the view model as DataContext and forwards its change notifications. IsModified and
 * IsRestartRequired are read from the view model, Save delegates to it, and Reset reloads it.
 * IsValid is fixed at true.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    public partial class SidexisStartupSettingsView : UserControl, IContent, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly bool _isValid;

        private string _validationError;

        private ISidexisStartupSettingsViewModel _viewModel;

        public SidexisStartupSettingsView(ISidexisStartupSettingsViewModel vm)
        {
            InitializeComponent();

            // The assignment expression stores the view model in ViewModel first and then uses the
            // same instance as DataContext for XAML bindings.
            DataContext = (ViewModel = vm);
            // The settings host watches this page, so the view model's IsModified and
            // IsRestartRequired notifications are passed on.
            vm.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
            // This goes through the property setter, so it writes to the view model and clears its
            // restart flag whenever the page is built.
            IsRestartRequired = false;
            _isValid = true;
        }

        public object View => this;

        public bool IsModified
        {
            get => ViewModel.IsModified;
            // Writes are ignored, so the modified state can only come from the view model.
            set { }
        }

        public bool IsRestartRequired
        {
            get => ViewModel.IsRestartRequired;
            set => ViewModel.IsRestartRequired = value;
        }

        public bool IsValid => _isValid;

        public string ValidationError
        {
            get => _validationError;
            set => _validationError = value;
        }

        public ISidexisStartupSettingsViewModel ViewModel
        {
            get => _viewModel;
            private set => _viewModel = value;
        }

        public void Save()
        {
            ViewModel.Save();
        }

        public void Reset()
        {
            // Reset reloads from the view model's source rather than restoring a snapshot,
            // discarding unsaved edits.
            ViewModel.Load();
        }

        public void Close() { }
    }
}
