using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// The print preview: the document rendered from the object to print, and the printer, paper size and
    /// orientation it is printed with.
    /// </summary>
    public interface IPrintMediaModel : INotifyPropertyChanged, IInteractionContextTarget<PrintPreviewAction>
    {
        IEnumerable<IPrinter> AvailablePrinters { get; }

        IPrinter SelectedPrinter { get; set; }

        IEnumerable<PaperSize> AvailablePaperSizes { get; }

        PaperSize SelectedPaperSize { get; set; }

        PageOrientation SelectedPageOrientation { get; set; }

        /// <summary>
        /// Whether the printout hides the patient's identity.
        /// </summary>
        bool IsPatientInfoAnonymized { get; set; }

        /// <summary>
        /// The rendered preview document.
        /// </summary>
        FixedDocumentSequence PrintDocument { get; }

        /// <summary>
        /// Starts a preview of <paramref name="printObject"/>; <paramref name="finished"/> is called when the
        /// preview ends (printed or left).
        /// </summary>
        void Start(object printObject, Action finished);

        void OpenPrinterProperties();

        bool CanRenderPrintDocument();

        /// <summary>
        /// Prints the document on the selected printer.
        /// </summary>
        void RenderPrintDocument();

        bool CanFinish();

        void Finish();

        /// <summary>
        /// Drops what the last preview left behind.
        /// </summary>
        void CleanupState();
    }
}
