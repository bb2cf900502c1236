/*
 * View model contract for the file selection dialog that exposes its file filter and passes the
 * chosen files or a cancel on to the model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.ImportModule.SelectFiles;

public interface ISelectFilesViewModel : IViewModel<ISelectFilesModel>, IReadOnlyViewModel<ISelectFilesModel>, INotifyPropertyChanged
{
    #region Properties

    /// <summary>
    /// Contains the file filter
    /// </summary>
    string FileImportFilter { get; }
    #endregion

    #region Delegates

    /// <summary>
    /// Receives the paths chosen in the dialog.
    /// </summary>
    void SelectFiles(List<string> files);
    #endregion

    void CancelDialog();
}
