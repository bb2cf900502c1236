/*
 * Backs the file-open dialog: it supplies the file filter from the import helper and hands the
 * chosen files or a cancellation to the model. Model must be assigned before either action is
 * called.
 */
using System.Linq;
using System.Collections.Generic;
using VelnoLin.Fundamentals.UI.Controls.OpenDialog;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.ImportModule.Helper;

namespace Evvovik.ImportModule.SelectFiles
{
    public class SelectFilesViewModel : OpenDialogViewModelBase, ISelectFilesViewModel
    {
        private readonly FileImportHelper _fileImportHelper;

        public ISelectFilesModel Model { get; set; }

        public SelectFilesViewModel(FileImportHelper fileImportHelper)
        {
            _fileImportHelper = fileImportHelper;
        }
        
        public string FileImportFilter => _fileImportHelper.GetFileImportFilter();

        public void SelectFiles(List<string> files)
        {
            // An empty selection does nothing and leaves the dialog state unchanged.
            if (files.Any())
            {
                Model.StartImport(files);
            }
        }

        public void CancelDialog()
        {
            Model.CancelDialog();
        }
    }
}
