/*
 * Shows a patient-selection screen whose data context is its view model, and on the first load
 * pushes the view model's selected patient into the patient list control. That push runs on the UI
 * thread. When the screen is unregistered from the layout, the data context is cleared.
 */
using Evvovik.Business.Import.Contracts;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Layout;
using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.ImportModule.PatientAssignment
{
    /// <summary>
    /// Interaction logic for PatientSelectionScreen.xaml
    /// </summary>
    public sealed partial class PatientSelectionScreen : IRegistrationAware
    {
        public PatientSelectionScreen(IPatientSelectionViewModel viewModel)
        {
            // Setting the data context before InitializeComponent means the XAML bindings are
            // built against this view model.
            ViewModel = viewModel;
            InitializeComponent();

            Loaded += HandleLoaded;
        }

        public IPatientSelectionViewModel ViewModel
        {
            // This returns null after OnUnregistered, or if the DataContext holds some other type.
            get { return DataContext as IPatientSelectionViewModel; }
            set { DataContext = value; }
        }

        public void OnRegistered() { }
        public void OnUnregistered(bool saveConfiguration)
        {
            ViewModel = null;
        }

        private void HandleLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (sender != null && sender == this)
            {
                // Unsubscribing here makes the initial selection happen only on the first Loaded
                // event, not when the screen is loaded again later.
                Loaded -= HandleLoaded;
                PerformDispatchedPatientSelection(ViewModel?.SelectedPatient);
            }
        }

        private void PerformDispatchedPatientSelection(IPatientModel patient)
        {
            // With no dispatcher, the call counts as being on the UI thread and runs directly;
            // otherwise it is queued without waiting.
            if (this.Dispatcher?.CheckAccess() ?? true)
            {
                PerformPatientSelection(patient);
                return;
            }

            Action action = () => { PerformPatientSelection(patient); return; };
            this.Dispatcher.BeginInvoke(action);

        }

        private void PerformPatientSelection(IPatientModel patient)
        {
            if (patient != null)
            {
                // The flag is only set for a real patient, but a null patient still clears the
                // list's selection below.
                _patientList.SelectInitialPatient = true;
            }
            _patientList.SelectedPatient = patient;
            _patientList.TrySelectPatient(patient);
        }
    }
}
