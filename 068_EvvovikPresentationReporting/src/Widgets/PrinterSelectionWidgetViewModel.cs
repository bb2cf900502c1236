/*
 * Adapts an IPrinterSelectionWidget for binding. It wraps each available printer in a
 * PrinterViewModel and exposes the widget's printer property dialog as a command. The selected
 * printer is read from and written to the widget rather than being kept here.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    public class PrinterSelectionWidgetViewModel : ViewModelBase, IPrintSelectionWidgetViewModel
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private readonly IPrinterSelectionWidget _printerSelectionWidget;

        public PrinterSelectionWidgetViewModel(IPrinterSelectionWidget printerSelectionWidget, WidgetVisualizationInfo visualizationInfo)
        {
            _printerSelectionWidget = printerSelectionWidget;
            _visualizationInfo = visualizationInfo;
            Group = string.Empty;
            // The printer list is copied once, so printers the widget adds or removes later do not
            // appear.
            AvailablePrinters = printerSelectionWidget.AvailablePrinters.Select(CreatePrinterViewModel).ToList();
            OpenPrinterPropertiesCommand = new OwsUICommand(printerSelectionWidget.OpenPrinterPropertyDialog, printerSelectionWidget.CanOpenPrinterPropertyDialog);
        }

        public IWidgetModel Model => _printerSelectionWidget;
        
        /// <summary>
        /// Evaluated on every read: the widget must be ready for its current context and also
        /// modifiable.
        /// </summary>
        public bool IsEnabled => _printerSelectionWidget.IsReadyForContext(_printerSelectionWidget.Context) && _printerSelectionWidget.IsModifiable;
        
        public WidgetCategoryViewModel Category => _visualizationInfo.Category;

        public WidgetPresentationSize PresentationSize => _visualizationInfo.PresentationSize;

        public string Id => _printerSelectionWidget.Id;

        public string Group { get; }

        /// <summary>
        /// Never assigned, so it is always false.
        /// </summary>
        public bool HighLightWhenDisabled { get; }

        public IOwsUICommand OpenPrinterPropertiesCommand { get; }

        public IEnumerable<IPrinterViewModel> AvailablePrinters { get; }

        public IPrinterViewModel SelectedPrinter
        {
            get
            {
                // Printers are matched by Name, not by reference, against the widget's current
                // selection. With no match the getter returns null, and when names are duplicated
                // the first printer in the list wins.
                return AvailablePrinters.FirstOrDefault(printerViewModel =>
                    printerViewModel.Model.Name == _printerSelectionWidget.SelectedPrinter.GetValueOrDefault(printer => printer.Name, default(string)));
            }
            set
            {
                // A value equal to the current selection causes no widget write and no
                // notification.
                if (Equals(SelectedPrinter, value))
                {
                    return;
                }
                // The widget is the only store, and the getter then finds the new value again by
                // its name.
                _printerSelectionWidget.SelectedPrinter = value.Model;
                RaisePropertyChanged();
            }
        }

        private static IPrinterViewModel CreatePrinterViewModel(IPrinter printer)
        {
            return new PrinterViewModel(printer);
        }
    }
}
