/*
 * Exposes the print media model's printer list and selected printer to the shell, reading and
 * writing through Context and falling back to empty or default values when no model is attached.
 */
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.Reporting.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class PrinterSelectionWidget : WidgetModelBase<IPrintMediaModel>, IPrinterSelectionWidget
    {
        public PrinterSelectionWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_PrinterSelection, category)
        {
        }

        public IEnumerable<IPrinter> AvailablePrinters => Context == null ? Enumerable.Empty<IPrinter>() : Context.AvailablePrinters;

        public IPrinter SelectedPrinter
        {
            get { return Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPrinter, default(IPrinter)); }
            // Writes go to the model only when a context exists; otherwise the value is dropped.
            set { Context.InvokeOnInstanceIfNotNull(printMediaModel => printMediaModel.SelectedPrinter = value); }
        }

        public bool IsModifiable => Context.GetValueOrDefault(printMediaModel =>
            printMediaModel.SelectedPrinter != null && printMediaModel.AvailablePrinters.IsNotNullOrEmpty());

        public override void Reset() => Context = null;

        public override bool IsReadyForContext(IPrintMediaModel context) => context != null;

        public bool CanOpenPrinterPropertyDialog()
        {
            // IsReadyForContext is checked first, so the later member accesses never see a null
            // Context.
            return IsReadyForContext(Context) && Context.SelectedPrinter != null && Context.AvailablePrinters.IsNotNullOrEmpty();
        }
        /// <summary>
        /// Context is used directly here, so it must be set; CanOpenPrinterPropertyDialog checks
        /// that.
        /// </summary>
        public void OpenPrinterPropertyDialog() => Context.OpenPrinterProperties();
    }
}
