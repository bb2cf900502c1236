/*
 * Lets the user pick files or folders to import and passes the selection on to the import wizard.
 * The dialog's filter list comes from the import helper's supported extensions, and its texts come
 * from the module resources. The workflow is disabled before the dialog opens. It is re-enabled
 * here only when the dialog is not confirmed. After a confirmed selection the method returns with
 * the workflow still disabled.
 */
using VelnoLin.Fundamentals.UI.Controls.OpenDialog;
using Evvovik.ImportModule.Helper;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Evvovik.ImportModule
{
    public class SelectFilesModel
    {
        private readonly FileImportHelper _fileImportHelper;
        private readonly ImportWizard _importWizard;
        private readonly IWorkflowManager _workflowManager;

        public SelectFilesModel(FileImportHelper fileImportHelper, ImportWizard importWizard, IWorkflowManager workflowManager)
        {
            _fileImportHelper = fileImportHelper;
            _importWizard = importWizard;
            _workflowManager = workflowManager;
        }

        internal void OpenDialog()
        {
            // The dialog's view model is taken from the DataContext of a newly created view, so
            // each call works on a new dialog instance.
            var openDialog = (OpenDialogViewModel)new OpenDialogView().DataContext;

            // The first filter entry combines every supported extension, followed by one entry per
            // extension; with ".png" and ".jpg" the list is ".png; .jpg", ".png", ".jpg".
            openDialog.AddFileFilterExtension(string.Join("; ", _fileImportHelper.SupportedFileExtensions));

            foreach (var extension in _fileImportHelper.SupportedFileExtensions)
            {
                openDialog.AddFileFilterExtension(extension);
            }

            // int.MaxValue lets the user select any number of files and folders.
            openDialog.SetMaximumSelectionCountFiles(int.MaxValue);
            openDialog.SetMaximumSelectionCountFolders(int.MaxValue);
            openDialog.Caption = Resources.Properties.Resources.SelectItemsToBeImportedHint;
            openDialog.ToggleToFileModeHint = Resources.Properties.Resources.ToggleToFileModeHint;
            openDialog.ToggleToFolderModeHint = Resources.Properties.Resources.ToggleToFolderModeHint;
            openDialog.FileNameText = Resources.Properties.Resources.FileNameText;
            openDialog.FileFilterText = Resources.Properties.Resources.FileFilterText;
            openDialog.FileModeHint = Resources.Properties.Resources.FileModeHint;
            openDialog.FolderModeHint = Resources.Properties.Resources.FolderModeHint;
            openDialog.NoSelectionHint = Resources.Properties.Resources.NoSelectionHint;
            openDialog.SelectionSummaryPostfix = Resources.Properties.Resources.SelectionSummaryPostfix;
            openDialog.CancelText = Resources.Properties.Resources.Abort;
            openDialog.OpenText = Resources.Properties.Resources.OpenMedia;
            // Together with CenterOwner, this places the dialog over the application's main
            // window.
            openDialog.Owner = Application.Current.MainWindow;
            openDialog.IsDirectoryChooser = false;
            openDialog.StartupLocation = WindowStartupLocation.CenterOwner;

            // The cancel path below is the only place in this method that re-enables the workflow.
            _workflowManager.DisableWorkflow();
            if (openDialog.Show() is true)
            {
                // In directory mode the chosen filter extension goes along with the paths; in file
                // mode the wizard receives null instead.
                if (openDialog.IsDirectoryChooser)
                {
                    _importWizard.HandleFileImport(openDialog.SelectedFilePaths, openDialog.SelectedFileFilterExtension);
                }
                else
                {
                    _importWizard.HandleFileImport(openDialog.SelectedFilePaths, null);
                }
                // Returning here skips EnableWorkflow, so after a confirmed selection the workflow
                // stays disabled when this method ends.
                return;
            }

            // Reached when Show returns false or null, meaning the dialog was not confirmed.
            _workflowManager.EnableWorkflow();
        }
    }
}
