using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>The printers of the machine and printing on them.</summary>
    public interface IPrintService
    {
        IEnumerable<IPrinter> AvailablePrinters { get; }

        /// <summary>The printer jobs go to; starts as the default printer.</summary>
        IPrinter CurrentPrinter { get; set; }

        void Print(XpsDocument document, IPrinter printer);
    }

    /// <summary>Turns documents into XPS documents for preview and printing.</summary>
    public interface IReportXpsDocumentCreator
    {
        XpsDocument CreateReport(DocumentPaginator documentPaginator);

        XpsDocument CreateReport(IDocumentPaginatorSource document);
    }

    /// <summary>Shows the printer driver's properties dialog.</summary>
    public interface IPrinterPropertiesDialogAdapter
    {
        /// <summary>True when the user confirmed changes, false when cancelled, null when no dialog was shown.</summary>
        bool? ShowDialog(IPrinter printer);
    }

    /// <summary>View model of a printer in a selection list.</summary>
    public interface IPrinterViewModel
    {
        string DisplayName { get; }

        IPrinter Model { get; }
    }

    /// <summary>View model of a paper size in a selection list.</summary>
    public interface IPaperSizeViewModel
    {
        string DisplayName { get; }

        PaperSize Model { get; }
    }
}
