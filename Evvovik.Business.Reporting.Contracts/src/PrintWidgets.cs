using System;
using System.Collections.Generic;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// A print preview toolbar command that hands one <see cref="PrintPreviewAction"/> to the preview.
    /// </summary>
    public interface IPrintPreviewWidget : IWidgetModel<IPrintMediaModel>
    {
        PrintPreviewAction PrintPreviewAction { get; }
    }

    /// <summary>
    /// Chooses the printer of the print preview.
    /// </summary>
    public interface IPrinterSelectionWidget : IWidgetModel<IPrintMediaModel>
    {
        IEnumerable<IPrinter> AvailablePrinters { get; }

        IPrinter SelectedPrinter { get; set; }

        bool IsModifiable { get; }

        bool CanOpenPrinterPropertyDialog();

        void OpenPrinterPropertyDialog();
    }

    /// <summary>
    /// Chooses paper size and orientation of the print preview.
    /// </summary>
    public interface IPrinterSettingsWidget : IWidgetModel<IPrintMediaModel>
    {
        bool IsModifiable { get; }

        IEnumerable<PaperSize> SupportedPaperSizes { get; }

        PaperSize SelectedPaperSize { get; set; }

        PageOrientation SelectedPageOrientation { get; set; }

        /// <summary>
        /// Set by the widget's view; called when the printer settings changed.
        /// </summary>
        Action UpdateWidget { get; set; }
    }
}
