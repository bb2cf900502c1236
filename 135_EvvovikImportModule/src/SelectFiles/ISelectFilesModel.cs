/*
 * Model contract for the file selection dialog: open it, optionally passing the previous view,
 * cancel it, or start importing chosen paths.
 */
using VelnoLin.Shell.Contracts.Layout;
using System.Collections.Generic;

namespace Evvovik.ImportModule.SelectFiles;

public interface ISelectFilesModel
{
    int NrOfAlreadyOpenedFiles { get; set; }
    LayoutableView PreservedWorkspace { get; }
    void OpenDialog(LayoutableView previousView = null);
    void CancelDialog();
    void StartImport(List<string> selectedItems);
}
