/*
 * Code-behind for the patient management view. It exposes its DataContext as a typed view model
 * with change notification, names its preferred settings category, and turns visibility and input
 * events into calls on the PatientList control. A key or mouse press handled here first calls
 * DontSelectRegisteredPatient. The Delete key also runs the model's delete command when that
 * command can execute.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Presentation.PatientManagement
{
    public partial class PatientManagementView : System.Windows.Controls.UserControl, Contracts.IPatientManagementView, VelnoLin.Presentation.Common.Contracts.IView<Contracts.IPatientManagementViewModel>, VelnoLin.Shell.Contracts.Settings.IPreferredSettings, INotifyPropertyChanged
    {
        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Constructors

        public PatientManagementView()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Properties

        public Contracts.IPatientManagementViewModel ViewModel
        {
            // Returns null when the DataContext is not an IPatientManagementViewModel.
            get => DataContext as Contracts.IPatientManagementViewModel;
            set
            {
                // This is a reference comparison, so assigning the object already set raises no
                // PropertyChanged.
                if (value == DataContext)
                    return;

                DataContext = value;
                RaisePropertyChanged();
            }
        }

        #endregion Public Properties

        #region Public Methods

        public string PreferredCategory()
        {
            // Returns the enum member's name as the category string.
            return HippaConfigSection.UiWorkspaceSelect_Patient.ToString();
        }

        #endregion Public Methods

        #region Private Methods

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Acts only when both values are booleans and the value turns from false to true. For
            // example, old false and new true resets the list data, while true to false or true to
            // true does nothing.
            if (dependencyPropertyChangedEventArgs.NewValue is bool remainingPanelAtMaxSize && dependencyPropertyChangedEventArgs.OldValue is bool previousPanelAtMaxSize)
            {
                var currentPanelIsMax = remainingPanelAtMaxSize;
                var priorPanelWasMax = previousPanelAtMaxSize;
                if (currentPanelIsMax && !priorPanelWasMax)
                {
                    PatientList.ConditionallyResetData();
                }
            }
        }

        private void HandlePatientListKeyDown(object sender, KeyEventArgs e)
        {
            // Runs for every key, before the Delete check.
            PatientList.DontSelectRegisteredPatient();
            var deletePatientCommand = ViewModel?.Model?.DeletePatientCommand;
            // Only the Delete key with an executable command gets past this check. The command is
            // both checked and run with a null parameter.
            if (e is not { Key: Key.Delete } || deletePatientCommand is null || !deletePatientCommand.CanExecute(default))
            {
                return;
            }
            deletePatientCommand.Execute(default);
            // The event is marked handled so the Delete key is not processed further once the
            // command has run.
            e.Handled = true;
        }

        private void HandleMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Called for every mouse press routed to this handler, whatever the button.
            PatientList.DontSelectRegisteredPatient();
        }

        #endregion Private Methods
    }
}
