/*
 * Lets a caller edit the paper size and page orientation of a print media model, and calls the
 * UpdateWidget callback after either is set or after the model's selected printer changes. On a
 * context change the listener leaves the old model and joins the new one. Clone gives the copy a
 * fresh listener from the stored factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Reporting
{
    public class PrinterSettingsWidget : WidgetModelBase<PrintMediaModel>
    {
        private readonly Func<INotifyPropertyChangedListener> _getNewPropertyChangedListener;
        private INotifyPropertyChangedListener _notifyPropertyChangedListener;

        /// <summary>
        /// This is true only when a context exists, a printer is selected and the printer list is
        /// not empty. A null context yields false.
        /// </summary>
        public bool IsModifiable => Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPrinter != null && printMediaModel.AvailablePrinters.IsNotNullOrEmpty(), false);

        public IEnumerable<PaperSize> SupportedPaperSizes
        {
            get
            {
                // A null context gives an empty sequence, so callers can enumerate before any
                // context is set.
                return Context == null ? Enumerable.Empty<PaperSize>() : Context.AvailablePaperSizes;
            }
        }

        public PaperSize SelectedPaperSize
        {
            get => Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPaperSize, null);
            // With no context the value is dropped and no update is raised. Otherwise the model is
            // written first, so UpdateWidget runs after the new value is in place.
            set
            {
                Context.InvokeOnInstanceIfNotNull(printMediaModel =>
                {
                    printMediaModel.SelectedPaperSize = value;
                    UpdatePrinterSettings();
                });
            }
        }

        public PageOrientation SelectedPageOrientation
        {
            get => Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPageOrientation, default(PageOrientation));
            // This follows the paper size setter: it is ignored without a context, and otherwise
            // it writes the value and then reports it.
            set
            {
                Context.InvokeOnInstanceIfNotNull(printMediaModel =>
                {
                    printMediaModel.SelectedPageOrientation = value;
                    UpdatePrinterSettings();
                });
            }
        }

        /// <summary>
        /// This callback runs after settings change. It may stay null, and then updates are
        /// skipped.
        /// </summary>
        public Action UpdateWidget { get; set; }

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(PrintMediaModel context)
        {
            // Any non-null model is accepted, whatever its printers or paper sizes.
            return context != null;
        }

        public override IWidgetModel<PrintMediaModel> Clone()
        {
            var clonedWidget = (PrinterSettingsWidget)base.Clone();
            clonedWidget._notifyPropertyChangedListener = _getNewPropertyChangedListener();

            return clonedWidget;
        }

        protected override void ContextChanged(PrintMediaModel oldValue, PrintMediaModel newValue)
        {
            // The listener detaches from the old model before it attaches to the new one. Either
            // value may be null, and that step is then skipped.
            DetachEvents(oldValue);
            AttachEvents(newValue);
        }

        private void AttachEvents(PrintMediaModel printMediaModel)
        {
            // Only SelectedPrinter is watched, because paper size and orientation changes made
            // here already report through their setters.
            printMediaModel.InvokeOnInstanceIfNotNull(mediaModel => _notifyPropertyChangedListener.Attach(mediaModel, model => model.SelectedPrinter, UpdatePrinterSettings));
        }

        private void DetachEvents(PrintMediaModel printMediaModel)
        {
            printMediaModel.InvokeOnInstanceIfNotNull(mediaModel => _notifyPropertyChangedListener.Detach(mediaModel));
        }

        private void UpdatePrinterSettings()
        {
            UpdateWidget.InvokeIfNotNull();
        }
    }
}
