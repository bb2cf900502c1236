/*
 * Adapts a PrinterSelectionWidget for display: enablement and the selected printer are read live
 * from the widget model, while category and presentation size come from the
 * WidgetVisualizationInfo handed in by the factory. The model keeps the selection as an IPrinter,
 * and the view sees it as a PrinterViewModel matched by printer name. Choosing a different printer
 * writes it back to the model and raises a change notification for SelectedPrinter.
 */
using System.Linq;
using System.Windows;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Infrastructure.Core.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Events.Impl;
using Evvovik.Reporting.MediaManagement.Frames;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using VelnoLin.Business.MediaManagement.Model;
using VelnoLin.Presentation.Printing.Contracts;
using Evvovik.Reporting.Resources.Resources;
using Evvovik.Sidexis.Presentation.Shell.Extensions;

namespace Evvovik.Reporting.Widgets
{
    public class PrinterSelectionWidgetViewModel : ViewModelBase, IWidgetViewModel
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private readonly PrinterSelectionWidget _printerSelectionWidget;
        private readonly string group;
        private readonly bool highlightWhenDisabled;
        private readonly IOwsUICommand openPrinterPropertiesCommand;
        private readonly IEnumerable<PrinterViewModel> availablePrinters;

        /// <summary>
        /// Erstellt ein neues <see cref="PrinterSelectionWidgetViewModel" />.
        /// </summary>
        public PrinterSelectionWidgetViewModel(PrinterSelectionWidget printerSelectionWidget,WidgetVisualizationInfo visualizationInfo)
        {
            _printerSelectionWidget = printerSelectionWidget;
            _visualizationInfo = visualizationInfo;
        }

        public IWidgetModel Model
        {
            get { return _printerSelectionWidget; }
        }

        /// <summary>
        /// Enabled only while the widget is ready for its current context and also modifiable; if
        /// either is false, the widget is disabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _printerSelectionWidget.IsReadyForContext(_printerSelectionWidget.Context) && _printerSelectionWidget.IsModifiable; }
        }

        /// <summary>
        /// Category and size pass straight through from the visualization info, so every view model
        /// built by one factory reports the same values.
        /// </summary>
        public WidgetCategoryViewModel Category
        {
            get { return _visualizationInfo.Category; }
        }

        public WidgetPresentationSize PresentationSize
        {
            get { return _visualizationInfo.PresentationSize; }
        }

        public string Id { get { return _printerSelectionWidget.Id; } }
        public string Group { get { return group; } }
        public bool HighLightWhenDisabled { get { return highlightWhenDisabled; } }
        public IOwsUICommand OpenPrinterPropertiesCommand { get { return openPrinterPropertiesCommand; } }
        public IEnumerable<PrinterViewModel> AvailablePrinters { get { return availablePrinters; } }

        private static PrinterViewModel CreatePrinterViewModel(object printer)
        {
            return new PrinterViewModel((IPrinter)printer);
        }

        public PrinterViewModel SelectedPrinter
        {
            get
            {
                // Finds the entry whose wrapped IPrinter has the same Name as the widget's
                // selected printer, with null given as the default name; FirstOrDefault returns
                // null when no entry matches.
                return AvailablePrinters.FirstOrDefault(printerViewModel => ((IPrinter)printerViewModel.Model).Name == _printerSelectionWidget.SelectedPrinter.GetValueOrDefault(printer=>printer.Name,null));
            }
            set
            {
                // Comparing against the current selection avoids rewriting the model and raising a
                // change notification when the same printer is chosen again.
                if (!Equals(SelectedPrinter, value))
                {
                    _printerSelectionWidget.SelectedPrinter = (IPrinter)value.Model;
                    this.RaisePropertyChanged("SelectedPrinter");
                }
                

            }
        }

    }
}
