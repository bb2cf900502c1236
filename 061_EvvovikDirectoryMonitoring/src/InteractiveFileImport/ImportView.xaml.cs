using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    public partial class ImportView : IImportView
    {
        public ImportView()
        {
            InitializeComponent();
        }

        public IImportViewModel ViewModel
        {
            get => DataContext as IImportViewModel;
            set => DataContext = value;
        }

        /// <summary>
        /// SelectedItems is handed over on each change because it cannot be bound directly from the
        /// view model.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SelectedMediaItems = (sender as DataGrid).SelectedItems;
        }

        /// <summary>
        /// A click on a patient of the list hands that patient to AssignImportPatientCommand, which
        /// assigns it to the selected items; the list has selected the patient when the button is
        /// released. Clicks beside the patients (the scroll bar) assign nothing.
        /// </summary>
        private void PatientList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement(null, (DependencyObject)e.OriginalSource) is ListBoxItem)
            {
                ((ImportViewModel)ViewModel).AssignImportPatientCommand.Execute(pmcPatientList.ViewModel.SelectedPatient);
            }
        }

        public void OnRegistered()
        {
        }

        /// <summary>
        /// The view model's lifetime ends when the layout manager unregisters the view, for example
        /// in ResetInteractionState.
        /// </summary>
        public void OnUnregistered()
        {
            ViewModel?.Dispose();
        }

    }
}
