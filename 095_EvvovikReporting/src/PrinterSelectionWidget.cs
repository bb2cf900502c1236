namespace Evvovik.Reporting;

using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Tools.Extensions;

/// <summary>
/// Allows the user to select and change the printer.
/// </summary>
public class PrinterSelectionWidget
    : WidgetModelBase<PrintMediaModel>
{
    /// <summary>
    /// Gets the available printers.
    /// </summary>
    public IEnumerable<IPrinter> AvailablePrinters
    {
        get
        {
            // Returns an empty sequence rather than null so bindings can enumerate before a
            // context is set.
            return this.Context == null ? Enumerable.Empty<IPrinter>() : this.Context.AvailablePrinters;
        }
    }

    /// <summary>
    /// Gets or sets the selected printer.
    /// </summary>
    public IPrinter SelectedPrinter
    {
        get
        {
            return this.Context.GetValueOrDefault(m => m.SelectedPrinter);
        }
        set
        {
            // Without a context the assignment is dropped, so the value read back stays the
            // default.
            this.Context.InvokeOnInstanceIfNotNull(m => m.SelectedPrinter = value);
        }
    }

    /// <summary>
    /// Gets if the printselection is modifiable
    /// </summary>
    /// <value>
    ///   <c>true</c> if the printselection is modifiable; otherwise, <c>false</c>.
    /// </value>
    public bool IsModifiable
    {
        get
        {
            // An empty printer list makes the choice read-only even when a printer is already
            // selected.
            return this.Context.GetValueOrDefault(m => m.SelectedPrinter != null && m.AvailablePrinters.IsNotNullOrEmpty());
        }
    }

    /// <inheritdoc />
    public override void Reset()
    {
        this.Context = null;
    }

    /// <inheritdoc />
    public override bool IsReadyForContext(PrintMediaModel context)
    {
        return context != null;
    }

    /// <summary>
    /// Determines whether this instance [can open printer property dialog].
    /// </summary>
    /// <returns><c>true</c> if this instance [can open printer property dialog]; otherwise <c>false</c>.</returns>
    public bool CanOpenPrinterPropertyDialog()
    {
        // Matches IsModifiable, and also requires a context, so the dialog is only offered when a
        // printer is selected and the list of printers is not empty.
        return this.IsReadyForContext(this.Context)
            && this.Context.SelectedPrinter != null
            && this.Context.AvailablePrinters.IsNotNullOrEmpty();
    }

    /// <summary>
    /// Opens the printer property dialog.
    /// </summary>
    public void OpenPrinterPropertyDialog()
    {
        // Unlike CanOpenPrinterPropertyDialog, this does not check Context first, so callers
        // should only invoke it when that method returns true.
        this.Context.OpenPrinterProperties();
    }
}
