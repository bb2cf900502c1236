/*
 * Mirrors an IPrinterSettingsWidget's paper sizes and page orientation for binding and writes user
 * choices back to it. Each selection setter first stores the new value in a backing field. It then
 * takes a progress lock and hands it to a background task, which queues the widget write on the UI
 * dispatcher; the queued call sets the widget value, raises the notification and disposes the
 * lock. Getters therefore return a new value before the widget holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    public class PrinterSettingsWidgetViewModel : ViewModelBase, IPrinterSettingsWidgetViewModel
    {
        private readonly IPrinterSettingsWidget _printerSettingsWidget;
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private readonly ILogger _logger;
        private readonly IUserInputController _userInputController;
        private readonly IUIDispatcherContext _dispatcherContext;

        private IPaperSizeViewModel _currentPaperSize;
        private PageOrientation _currentPageOrientation;

        public string Group { get; } = string.Empty;

        public PrinterSettingsWidgetViewModel(IPrinterSettingsWidget printerSettingsWidget, WidgetVisualizationInfo visualizationInfo, ILoggerService loggerService, IUserInputController userInputController, IUIDispatcherContext dispatcherContext)
        {
            _printerSettingsWidget = printerSettingsWidget;
            _visualizationInfo = visualizationInfo;
            _logger = loggerService.GetLogger(GetType());
            _userInputController = userInputController;
            _dispatcherContext = dispatcherContext;

            // Plain assignment, so any delegate the widget held in UpdateWidget is replaced by
            // this view model's refresh.
            _printerSettingsWidget.UpdateWidget = UpdateIfPrinterChanged;
            // The visualization info is changed here, so PresentationSize reports Double from now
            // on.
            _visualizationInfo.PresentationSize = WidgetPresentationSize.Double;
            // The first read of the widget goes through the selection setters, so a value that
            // differs from the field defaults is queued to be written back to the widget.
            UpdatePrinterSettings();
        }

        public IWidgetModel Model => _printerSettingsWidget;

        public IEnumerable<IPaperSizeViewModel> SupportedPaperSizes { get; private set; }

        public IPaperSizeViewModel SelectedPaperSize
        {
            get { return _currentPaperSize; }
            set { UpdatePrinterSettingsProperty(UpdatePaperSizeConditionally, UpdatePaperSizeOnModelWithCurrentAndNotify, "SelectedPaperSize", value); }
        }

        /// <summary>
        /// Built anew from the enum on every read, in the order Enum.GetValues returns the values.
        /// </summary>
        public IEnumerable<PageOrientation> AvailablePageOrientations => Enum.GetValues(typeof(PageOrientation)).OfType<PageOrientation>().ToList();

        public PageOrientation SelectedPageOrientation
        {
            get { return _currentPageOrientation; }
            set { UpdatePrinterSettingsProperty(UpdatePageOrientationConditionally, UpdatePageOrientationOnModelWithCurrentAndNotify, "SelectedPageOrientation", value); }
        }

        private static IPaperSizeViewModel CreatePaperSize(PaperSize paperSize)
        {
            return new PaperSizeViewModel(paperSize);
        }

        private void UpdatePrinterSettings()
        {
            UpdateSupportedPaperSizes();
            // Going through the setter makes an unchanged orientation a no-op. A changed one takes
            // the lock and queues a write of that same value back to the widget.
            SelectedPageOrientation = _printerSettingsWidget.SelectedPageOrientation;
        }

        private void UpdateSupportedPaperSizes()
        {
            // When no rebuild is needed the method returns early, so SelectedPaperSize is not
            // re-read from the widget in that case.
            if (!IsSupportedPaperSizesUpdateRequired())
            {
                return;
            }

            // Sorted by DisplayName; for example widget sizes A4, Letter and A3 are listed as A3,
            // A4, Letter.
            SupportedPaperSizes = _printerSettingsWidget.SupportedPaperSizes
                .Select(CreatePaperSize)
                .OrderBy(i => i.DisplayName)
                .ToList();

            RaisePropertyChanged("SupportedPaperSizes");

            // The widget's selected size is matched by reference against the fresh view models.
            // With no match, null is assigned: this clears the field and raises a notification but
            // writes nothing to the widget.
            SelectedPaperSize = SupportedPaperSizes.FirstOrDefault(paperSizeViewModel => (ReferenceEquals(paperSizeViewModel.Model, _printerSettingsWidget.SelectedPaperSize)));
        }

        private bool IsSupportedPaperSizesUpdateRequired()
        {
            // A rebuild is needed when the list is null or empty, or when some widget paper size
            // has no view model wrapping that same instance. A widget list that only shrank passes
            // this check, so the old list is kept.
            return SupportedPaperSizes.IsNullOrEmpty()
                || !_printerSettingsWidget.SupportedPaperSizes.All(paperSize => SupportedPaperSizes.Any(paperSizeViewModel => ReferenceEquals(paperSizeViewModel.Model, paperSize)));
        }

        // Triggered by PrinterSelectionWidget when new printer got selected:
        private void UpdateIfPrinterChanged()
        {
            // The whole synchronous re-read runs under this lock. The setters it calls take their
            // own locks, which the queued dispatcher calls release later.
            using (_userInputController.LockWithProgress())
            {
                UpdatePrinterSettings();
            }
        }

        public bool IsEnabled => _printerSettingsWidget.IsReadyForContext(_printerSettingsWidget.Context) && _printerSettingsWidget.IsModifiable;
        public WidgetCategoryViewModel Category => _visualizationInfo.Category;
        public WidgetPresentationSize PresentationSize => _visualizationInfo.PresentationSize;
        public string Id => _printerSettingsWidget.Id;

        public bool HighLightWhenDisabled { get; }

        // ------------------------------------
        // Updating printer settings with viewmodels
        // ------------------------------------
        private void UpdatePrinterSettingsProperty<T>(Func<T, bool> conditionalUpdate, Action<IDisposable, string> updateModelWithCurrentAndNotify, string propertyName, T value)
        {
            IDisposable disposableProgress = null;
            try
            {
                // The conditional both decides and stores: a true result means the backing field
                // already holds value.
                if (!conditionalUpdate(value))
                {
                    // No changes to apply
                    return;
                }

                // Ownership of this lock passes to RunUpdateTask. From here on only the queued
                // update or the task's error path disposes it.
                disposableProgress = _userInputController.LockWithProgress();
                RunUpdateTask(updateModelWithCurrentAndNotify, overlay: disposableProgress, propertyName: propertyName);
            }
            catch
            {
                // Reached if the conditional, taking the lock or starting the task throws. A lock
                // already taken is released and the exception goes on to the setter's caller.
                disposableProgress?.Dispose();
                throw;
            }
        }

        // Sets _currentPaperSize to value and returns true if not identical to value. Returns false otherwise.
        private bool UpdatePaperSizeConditionally(IPaperSizeViewModel paperSize)
        {
            // Reference comparison, so a different view model wrapping the same paper size still
            // counts as a change.
            if (ReferenceEquals(_currentPaperSize, paperSize))
            {
                return false;
            }

            _currentPaperSize = paperSize;
            return true;
        }

        // Sets model's value and notifies of propertyChanged, disposes overlay afterwards in finally-block
        private void UpdatePaperSizeOnModelWithCurrentAndNotify(IDisposable overlay, string propertyName = nameof(SelectedPaperSize))
        {
            try
            {
                // A null current selection leaves the widget's paper size as it was, but the
                // notification below is still raised.
                var paperSize = _currentPaperSize?.Model;
                if (paperSize != null)
                {
                    _printerSettingsWidget.SelectedPaperSize = paperSize;
                }

                TryRaisePropertyChanged(propertyName);
            }
            finally
            {
                overlay?.Dispose();
            }
        }

        // Sets _currentPageOrientation to value and returns true if not identical to value. Returns false otherwise.
        private bool UpdatePageOrientationConditionally(PageOrientation pageOrientation)
        {
            if (_currentPageOrientation == pageOrientation)
            {
                return false;
            }

            _currentPageOrientation = pageOrientation;
            return true;
        }

        // Sets model's value and notifies of propertyChanged, disposes overlay afterwards in finally-block
        private void UpdatePageOrientationOnModelWithCurrentAndNotify(IDisposable overlay, string propertyName = nameof(SelectedPageOrientation))
        {
            try
            {
                _printerSettingsWidget.SelectedPageOrientation = _currentPageOrientation;
                TryRaisePropertyChanged(propertyName);
            }
            finally
            {
                overlay?.Dispose();
            }
        }

        private void TryRaisePropertyChanged(string propertyName)
        {
            try
            {
                // Exceptions from change handlers are logged instead of escaping the dispatcher
                // callback.
                RaisePropertyChanged(propertyName);
            }
            catch (Exception e)
            {
                _logger.Error($"An error occurred while raising property changed notification for property {propertyName} in {this}.", e);
            }
        }

        /// <param name="update">Performs UI-Updates on the user interface thread.</param>
        /// <param name="overlay">Information container, that is disposed by the update task and carries out overlays/locks. Mustn't be disposed by the enclosing method!</param>
        private void RunUpdateTask(Action<IDisposable, string> update, IDisposable overlay, string propertyName)
        {
            // The task is started and not awaited, so the setter returns before the widget is
            // updated. Its body only queues the update.
            new System.Threading.Tasks.Task(() =>
            {
                IDisposable handOver = overlay;

                try
                {
                    // BeginInvoke queues the update on the UI thread. The queued update then owns
                    // the lock and disposes it in its finally block.
                    _dispatcherContext.BeginInvoke(() => update(handOver, propertyName));
                }
                catch (Exception e) // Calling thread isn't dispatcher thread anymore
                {
                    // Queuing failed, so nothing else would release the lock.
                    overlay?.Dispose();

                    _logger.Error(@"An error occurred on updating model using " +
                                  "asynchronous callback to the user interface thread" +
                                 $"(Instance: {this} - Property: {propertyName} - Thread Name: {System.Threading.Thread.CurrentThread.Name} - Thread Id: {System.Threading.Thread.CurrentThread.ManagedThreadId}).", e);
                }
            }).Start();
        }
    }
}
