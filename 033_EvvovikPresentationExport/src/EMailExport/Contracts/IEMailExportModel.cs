/*
 * Contract that drives an e-mail export: opening the views, running or cancelling the export,
 * asking the workflow whether export is possible, and checking for a configured Outlook profile.
 */
using System.Collections.Generic;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    public interface IEMailExportModel : IExportOptions
    {
        void ShowExport();
        void PerformExport( IList<IRasterImageExportItem> exportItems );
        void CancelExport( bool navigateBack );
        bool CanExport();

        bool IsOutlookInstalled();

    }
}
