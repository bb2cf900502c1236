using VelnoLin.Presentation.Common.Contracts;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface ISelectFilesViewModel : IViewModel<ISelectFilesModel>
    {
        /// <summary>
        /// Gets the specified FileImportFilter. This Filter should be used when starting the file selection dialog.
        /// </summary>
        string FileImportFilter { get; }

        /// <summary>
        /// Receives the files picked in the dialog, which used FileImportFilter.
        /// </summary>
        void SelectFiles(List<string> files);

        void CancelDialog();
    }
}
