/*
 * Contract for exporting images to a directory: the shared export options plus the target
 * directory, an ExportDirectoyErrorResource method, opening, confirming and cancelling the export,
 * and an ExportFinished event.
 */
using System;
using System.Collections.Generic;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.RasterImageExport.Contracts
{
    public interface IRasterImageExportModel : IExportOptions
    {
        event Action ExportFinished;
        string ExportDirectory { get; set; }
        string ExportDirectoyErrorResource();
        void ShowExport();
        void ConfirmExport( IList<IRasterImageExportItem> exportItems );
        void CancelExport( bool navigateBack );
    }
}
