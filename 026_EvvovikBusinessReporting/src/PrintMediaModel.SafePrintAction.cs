using System;

namespace Evvovik.Business.Reporting
{
    public partial class PrintMediaModel
    {
        /// <summary>
        /// Runs a step that talks to the print system. A <see cref="System.Printing.PrintSystemException"/> (for
        /// example a printer whose queue went away) is retried once after the printer selection was refreshed; a
        /// second one is shown to the user as a print error instead of reaching the caller.
        /// </summary>
        private void SafePrintAction(Action action)
        {
            TryRefreshRetry(action, RefreshPrinterSelection, PublishErrorMessage);
        }

        /// <summary>
        /// Hands the current printer to the print service again, so it reads the printer's queue and
        /// capabilities anew.
        /// </summary>
        private void RefreshPrinterSelection()
        {
            _printService.CurrentPrinter = _printService.CurrentPrinter;
        }
    }
}
