/*
 * Exposes paper size and page orientation of the print media model and reports each relevant
 * change through the UpdateWidget callback. Changes made through the setters call it directly. A
 * change of the model's SelectedPrinter reaches it through a property-changed listener, which is
 * attached when the context is set. The listener comes from a factory so that a clone can get its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Evvovik.Business.Reporting.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class PrinterSettingsWidget : WidgetModelBase<IPrintMediaModel>, IPrinterSettingsWidget
    {
        private readonly Func<INotifyPropertyChangedListener> _getNewPropertyChangedListener;
        /// <summary>
        /// Rebound to the current model in ContextChanged and replaced in Clone.
        /// </summary>
        private INotifyPropertyChangedListener _notifyPropertyChangedListener;

        public PrinterSettingsWidget(Func<INotifyPropertyChangedListener> getNewPropertyChangedListener, WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_PrinterSettings, category)
        {
            _getNewPropertyChangedListener = getNewPropertyChangedListener;
            _notifyPropertyChangedListener = _getNewPropertyChangedListener();
        }

        public bool IsModifiable => Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPrinter != null && printMediaModel.AvailablePrinters.IsNotNullOrEmpty());

        public IEnumerable<PaperSize> SupportedPaperSizes => Context == null ? Enumerable.Empty<PaperSize>() : Context.AvailablePaperSizes;
        public PaperSize SelectedPaperSize
        {
            get { return Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPaperSize, null); }
            set
            {
                Context.InvokeOnInstanceIfNotNull(printMediaModel =>
                {
                    printMediaModel.SelectedPaperSize = value;
                    // Runs only after the model took the new value, and only when a context
                    // exists, so UpdateWidget sees the updated size.
                    UpdatePrinterSettings();
                });
            }
        }

        public PageOrientation SelectedPageOrientation
        {
            get { return Context.GetValueOrDefault(printMediaModel => printMediaModel.SelectedPageOrientation, PageOrientation.Portrait); }
            set { Context.InvokeOnInstanceIfNotNull(printMediaModel =>
            {
                printMediaModel.SelectedPageOrientation = value;
                UpdatePrinterSettings();
            }); }
        }

        /// <summary>
        /// Set from outside; UpdatePrinterSettings skips it while it is null.
        /// </summary>
        public Action UpdateWidget { get; set; }

        public override void Reset() => Context = null;

        public override bool IsReadyForContext(IPrintMediaModel context) => context != null;

        public override IWidgetModel<IPrintMediaModel> Clone()
        {
            var printerSettingsModel = (PrinterSettingsWidget)base.Clone();
            // Replaces the listener taken over from base.Clone, so the clone's attach and detach
            // calls do not act on the original's listener.
            printerSettingsModel._notifyPropertyChangedListener = _getNewPropertyChangedListener();
            return printerSettingsModel;
        }

        protected override void ContextChanged(IPrintMediaModel oldValue, IPrintMediaModel newValue)
        {
            // Detaching the old model before attaching the new one stops updates from a model that
            // is no longer the context; either argument may be null.
            DetachEvents(oldValue);
            AttachEvents(newValue);
        }

        private void AttachEvents(IPrintMediaModel printMediaModel)
        {
            // Only SelectedPrinter is watched; paper size and orientation changes made on the
            // model directly do not trigger UpdateWidget.
            printMediaModel.InvokeOnInstanceIfNotNull(mediaModel => _notifyPropertyChangedListener
                .Attach(mediaModel, model => model.SelectedPrinter, UpdatePrinterSettings));
        }

        private void DetachEvents(IPrintMediaModel printMediaModel)
        {
            printMediaModel.InvokeOnInstanceIfNotNull(mediaModel => _notifyPropertyChangedListener.Detach(mediaModel));
        }

        private void UpdatePrinterSettings()
        {
            UpdateWidget.InvokeIfNotNull();
        }
    }
}
