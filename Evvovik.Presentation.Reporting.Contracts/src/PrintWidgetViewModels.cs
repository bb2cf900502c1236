using System.Collections.Generic;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.Reporting.Contracts
{
    /// <summary>
    /// View model of the print preview's printer selection widget.
    /// </summary>
    public interface IPrintSelectionWidgetViewModel : IWidgetViewModel
    {
        bool IsEnabled { get; }

        IEnumerable<IPrinterViewModel> AvailablePrinters { get; }

        IPrinterViewModel SelectedPrinter { get; set; }

        IOwsUICommand OpenPrinterPropertiesCommand { get; }
    }

    /// <summary>
    /// View model of the print preview's paper size and orientation widget.
    /// </summary>
    public interface IPrinterSettingsWidgetViewModel : IWidgetViewModel
    {
        bool IsEnabled { get; }

        IEnumerable<IPaperSizeViewModel> SupportedPaperSizes { get; }

        IPaperSizeViewModel SelectedPaperSize { get; set; }

        IEnumerable<PageOrientation> AvailablePageOrientations { get; }

        PageOrientation SelectedPageOrientation { get; set; }
    }
}
