using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows.Xps.Packaging;
using VelnoLin.Presentation.Printing.Contracts;

namespace VelnoLin.Presentation.Printing
{
    /// <summary>
    /// The printers of the local print server (its own queues and the connected network printers) and printing XPS
    /// documents on them. The printers are read on first use and kept, so a printer stays the same instance while the
    /// application runs; a failure of the print system reaches the caller and the next use reads them again.
    /// </summary>
    public sealed class PrintService : IPrintService
    {
        private static readonly EnumeratedPrintQueueTypes[] QueueTypes =
        {
            EnumeratedPrintQueueTypes.Local,
            EnumeratedPrintQueueTypes.Connections
        };

        private readonly object _sync = new object();
        private LocalPrintServer _printServer;
        private List<IPrinter> _printers;
        private IPrinter _currentPrinter;

        public IEnumerable<IPrinter> AvailablePrinters
        {
            get
            {
                EnsureLoaded();
                return _printers;
            }
        }

        public IPrinter CurrentPrinter
        {
            get
            {
                EnsureLoaded();
                return _currentPrinter;
            }
            set
            {
                EnsureLoaded();
                _currentPrinter = value;
            }
        }

        /// <summary>
        /// Prints the fixed documents of <paramref name="document"/> on <paramref name="printer"/>, with the paper size
        /// and orientation chosen on it (or the ticket its <see cref="IPrinter.FinalizePrintTicketForPrinting"/> wrote).
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="printer"/> is not a printer of this service.</exception>
        public void Print(XpsDocument document, IPrinter printer)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            if (printer == null)
            {
                throw new ArgumentNullException(nameof(printer));
            }

            if (!(printer is QueuePrinter queuePrinter))
            {
                throw new ArgumentException($"The printer '{printer.Name}' is not a printer of the print service.", nameof(printer));
            }

            var printTicket = queuePrinter.GetTicketForPrinting();
            var writer = PrintQueue.CreateXpsDocumentWriter(queuePrinter.Queue);
            writer.Write(document.GetFixedDocumentSequence(), printTicket);
        }

        private void EnsureLoaded()
        {
            lock (_sync)
            {
                if (_printers != null)
                {
                    return;
                }

                var printServer = _printServer ?? new LocalPrintServer();
                var printers = printServer.GetPrintQueues(QueueTypes)
                    .Select(queue => (IPrinter)new QueuePrinter(queue))
                    .ToList();
                var defaultPrinterName = GetDefaultPrinterName(printServer);

                _printServer = printServer;
                _currentPrinter = PrintRules.SelectDefaultPrinter(printers, defaultPrinterName);
                _printers = printers;
            }
        }

        /// <summary>The name of the machine's default printer; null when it has none.</summary>
        private static string GetDefaultPrinterName(LocalPrintServer printServer)
        {
            try
            {
                return printServer.DefaultPrintQueue?.FullName;
            }
            catch (PrintQueueException)
            {
                return null;
            }
        }
    }
}
