using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface ISelectFilesModel
    {
        /// <summary>
        /// Ermittelt die Dateifilter die benï¿½tigt werden um den FileImportModelDialog anzuzeigen.
        /// Der Filter enthï¿½lt alle Filter der geladenen Importmodule.
        /// </summary>
        string GetFileImportFilter();

        /// <summary>
        /// ï¿½ffnet den FileDialog Dialog.
        /// </summary>
        void OpenDialog();

        /// <summary>
        /// Abbrechen des Dialogs.
        /// </summary>
        void CancelDialog();


        /// <summary>
        /// Takes the paths chosen in the dialog and starts gathering them for import.
        /// </summary>
        void StartImport(IEnumerable<string> selectedItems);
    }
}
