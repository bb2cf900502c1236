using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    /// <summary>
    /// Hands the files picked in the file selection view to the selection model.
    /// </summary>
    public class SelectFilesViewModel : ViewModelBase, ISelectFilesViewModel
    {
        public ISelectFilesModel Model { get; set; }

        public string FileImportFilter => Model.GetFileImportFilter();

        /// <summary>
        /// An empty selection starts no import and leaves the dialog open.
        /// </summary>
        public void SelectFiles(List<string> files)
        {
            if (files != null && files.Any())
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
