using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    /// <summary>
    /// The file selection: once shown, it opens the file dialog with the view model's filter and
    /// hands the chosen files (or the cancellation) to the view model.
    /// </summary>
    public class SelectFilesView : UserControl, ISelectFilesView
    {
        public SelectFilesView()
        {
            Loaded += OnLoaded;
        }

        public ISelectFilesViewModel ViewModel
        {
            get => DataContext as ISelectFilesViewModel;
            set => DataContext = value;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // After the layout has settled, so the dialog opens over the shown view.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(ShowDialog));
        }

        private void ShowDialog()
        {
            var viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }

            var dialog = new OpenFileDialog
            {
                Filter = viewModel.FileImportFilter,
                Multiselect = true,
                CheckFileExists = true
            };

            if (dialog.ShowDialog(Window.GetWindow(this)) == true && dialog.FileNames.Any())
            {
                viewModel.SelectFiles(dialog.FileNames.ToList());
            }
            else
            {
                viewModel.CancelDialog();
            }
        }
    }
}
