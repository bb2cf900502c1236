/*
 * Lets a workflow confirm the export of chosen items asynchronously, or cancel it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evvovik.ExportModule.ExportItemChooser;

public interface IExportWorkflowViewModel
{
    Task ConfirmExport(List<IRasterImageExportItem> exportItems);
    void CancelExport();
}
