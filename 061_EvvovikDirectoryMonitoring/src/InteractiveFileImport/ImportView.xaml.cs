using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using System.Windows.Controls;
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
