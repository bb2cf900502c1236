using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Reporting.Widgets
{
    public class PrinterSettingsWidgetViewModel : ViewModelBase, IWidgetViewModel
    {
        #region Fields

        private readonly PrinterSettingsWidget _printerSettingsWidget;
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private readonly ILogger _logger;
        private readonly IUserInputController _userInputController;
        private readonly IUIDispatcherContext _dispatcherContext;

        private PaperSizeViewModel _currentPaperSize;
        private PageOrientation _currentPageOrientation;
        private IEnumerable<PaperSizeViewModel> supportedPaperSizes = null;
        private readonly string group = string.Empty;
        private readonly bool highLightWhenDisabled;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterSettingsWidgetViewModel"/> class.
        /// </summary>
        /// <param name="printerSettingsWidget">The printer settings widget.</param>
        /// <param name="visualizationInfo"></param>
        /// <param name="loggerService"></param>
        /// <param name="userInputController">The user input controller.</param>
        /// <param name="dispatcherContext"></param>
        public PrinterSettingsWidgetViewModel(PrinterSettingsWidget printerSettingsWidget, WidgetVisualizationInfo visualizationInfo, ILoggerService loggerService, IUserInputController userInputController, IUIDispatcherContext dispatcherContext)
        {
            _printerSettingsWidget = printerSettingsWidget;
            _visualizationInfo = visualizationInfo;
            _logger = loggerService.GetLogger(GetType());
            _userInputController = userInputController;
            _dispatcherContext = dispatcherContext;

            // Lets the widget model trigger a refresh when the printer changes. Each refresh
            // blocks user input until it returns.
            _printerSettingsWidget.UpdateWidget = UpdateIfPrinterChanged;
            _visualizationInfo.PresentationSize = WidgetPresentationSize.Large;

            // Goes through the property setters, so the initial selection is also written back to
            // the model and announced.
            UpdatePrinterSettings();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the model of the printer settings widget, of which this instant is a view model.
        /// </summary>
        public IWidgetModel Model => _printerSettingsWidget;

        /// <summary>
        /// Gets or sets the supported paper sizes for the currently selected printer.
        /// </summary>
        public IEnumerable<PaperSizeViewModel> SupportedPaperSizes
        {
            get => supportedPaperSizes;
            private set => supportedPaperSizes = value;
        }

        /// <summary>
        /// Gets or sets the currently selected paper size.
        /// </summary>
        public PaperSizeViewModel SelectedPaperSize
        {
            get => _currentPaperSize;
            set =>
                UpdatePrinterSettingsProperty(
                    UpdatePaperSizeConditionally,
                    UpdatePaperSizeOnModelWithCurrentAndNotify,
                    nameof(SelectedPaperSize),
                    value
                );
        }

        /// <summary>
        /// Gets all available page orientation settings derived from the PageOrientation enumeration.
        /// </summary>
        public IEnumerable<PageOrientation> AvailablePageOrientations =>
            Enum.GetValues(typeof(PageOrientation)).OfType<PageOrientation>().ToList();

        /// <summary>
        /// Gets or sets the currently selected page orientation.
        /// </summary>
        public PageOrientation SelectedPageOrientation
        {
            get => _currentPageOrientation;
            set =>
                UpdatePrinterSettingsProperty(
                    UpdatePageOrientationConditionally,
                    UpdatePageOrientationOnModelWithCurrentAndNotify,
                    nameof(SelectedPageOrientation),
                    value
                );
        }

        /// <summary>
        /// Requires both readiness for the widget's current context and modifiability. Either one
        /// being false disables the widget.
        /// </summary>
        public bool IsEnabled => _printerSettingsWidget.IsReadyForContext(_printerSettingsWidget.Context) && _printerSettingsWidget.IsModifiable;

        /// <summary>
        /// See <see cref="IWidgetViewModel.Category"/>
        /// </summary>
        public WidgetCategoryViewModel Category => _visualizationInfo.Category;

        /// <summary>
        /// See <see cref="IWidgetViewModel.PresentationSize"/>
        /// </summary>
        public WidgetPresentationSize PresentationSize => _visualizationInfo.PresentationSize;

        /// <summary>
        /// See <see cref="IWidgetViewModel.Id"/>
        /// </summary>
        public string Id => _printerSettingsWidget.Id;

        /// <summary>
        /// See <see cref="IWidgetViewModel.Group"/>.
        /// </summary>
        public string Group => group;

        /// <summary>
        /// See <see cref="IWidgetViewModel.HighLightWhenDisabled"/>.
        /// </summary>
        public bool HighLightWhenDisabled => highLightWhenDisabled;

        #endregion Properties

        #region Methods

        private static PaperSizeViewModel CreatePaperSize(object paperSize)
        {
            return new PaperSizeViewModel((PaperSize)paperSize);
        }

        private void UpdatePrinterSettings()
        {
            UpdateSupportedPaperSizes();
            // Runs after the paper sizes so both refreshes happen in one pass. It re-reads the
            // orientation from the model, and this only has an effect if the value differs from
            // the current one.
            SelectedPageOrientation = _printerSettingsWidget.SelectedPageOrientation;
        }

        private void UpdateSupportedPaperSizes()
        {
            // The list is rebuilt when it is empty or differs from the sizes the printer offers.
            // For example, with the list {A4, Letter} and the printer offering {A4}, the list is
            // rebuilt and Letter is dropped.
            if (IsSupportedPaperSizesUpdateRequired())
            {
                // Sorted by display name for the UI. Each element must be a PaperSize, or the cast
                // in CreatePaperSize throws.
                SupportedPaperSizes = _printerSettingsWidget.SupportedPaperSizes.Select(CreatePaperSize).OrderBy(paperSize => paperSize.DisplayName).ToList();
                RaisePropertyChanged(nameof(SupportedPaperSizes));
                // Matches on model equality. If the model's size is not in the list, this yields
                // null, and the selection is cleared in the view only.
                SelectedPaperSize = SupportedPaperSizes.FirstOrDefault(paperSizeViewModel =>
                    Equals(paperSizeViewModel.Model, _printerSettingsWidget.SelectedPaperSize));
            }
        }

        private bool IsSupportedPaperSizesUpdateRequired()
        {
            // True when the list is null or has no entries, which is always the case on the first
            // call from the constructor.
            return (SupportedPaperSizes.IsNullOrEmpty()) || (!_printerSettingsWidget.SupportedPaperSizes.All(paperSize =>
                    SupportedPaperSizes.Any(supportedPaperSize => Equals(supportedPaperSize.Model, paperSize))))
                || (!SupportedPaperSizes.All(supportedPaperSize =>
                    _printerSettingsWidget.SupportedPaperSizes.Any(paperSize => Equals(supportedPaperSize.Model, paperSize))));
        }

        private void UpdateIfPrinterChanged()
        {
            // Disposing the lock when the refresh ends re-enables input, even if the refresh
            // throws.
            using (_userInputController.LockWithProgress())
            {
                UpdatePrinterSettings();
            }
        }

        /// <summary>
        /// Shared setter path for both selections. The conditional delegate writes the backing
        /// field before any lock is taken. An unchanged value returns at once, with no input lock,
        /// no model write and no notification.
        /// </summary>
        private void UpdatePrinterSettingsProperty<T>(Func<T, bool> conditionalUpdate, Action<IDisposable, string> updateModelWithCurrentAndNotify, string propertyName, T value)
        {
            IDisposable overlay = null;
            try
            {
                if (!conditionalUpdate(value))
                {
                    return;
                }

                // From here on the lock belongs to the update delegate, which disposes it on the
                // UI thread once the model has been written.
                overlay = _userInputController.LockWithProgress();

                RunUpdateTask(updateModelWithCurrentAndNotify, overlay, propertyName);
            }
            catch
            {
                // Only reached if the hand-off to the task itself fails. In that case no delegate
                // will ever release the lock, so it is released here before rethrowing.
                overlay?.Dispose();

                throw;
            }
        }

        private bool UpdatePaperSizeConditionally(PaperSizeViewModel paperSize)
        {
            while (true)
            {
                if (!Equals(_currentPaperSize, paperSize))
                {
                    _currentPaperSize = paperSize;

                    break;
                }

                return false;
            }

            return true;
        }

        private void UpdatePaperSizeOnModelWithCurrentAndNotify(IDisposable overlay, string propertyName = nameof(SelectedPaperSize))
        {
            try
            {
                PaperSize paperSize;

                // A null selection clears the view's choice, but it is never pushed to the model.
                // The model keeps its last paper size.
                if (_currentPaperSize == null)
                {
                    paperSize = null;
                }
                else
                {
                    paperSize = _currentPaperSize.Model;
                }

                if (paperSize != null)
                {
                    _printerSettingsWidget.SelectedPaperSize = paperSize;
                }

                // The notification is still raised for a null selection, so the view sees the
                // cleared value.
                TryRaisePropertyChanged(propertyName);
            }
            finally
            {
                overlay?.Dispose();
            }
        }

        private bool UpdatePageOrientationConditionally(PageOrientation pageOrientation)
        {
            while (true)
            {
                // Enum values compare by value, so choosing the same orientation again does
                // nothing.
                if (Equals(_currentPageOrientation, pageOrientation))
                {
                    return false;
                }

                break;
            }

            _currentPageOrientation = pageOrientation;
            return true;
        }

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

        /// <summary>
        /// The <see cref="NotifyPropertyChangedBase"/> does not catch or wrap exceptions. Together with rich-text-boxes this can lead to a very unresponsive application.
        /// This method helps to remedy it and log the exception
        /// </summary>
        private void TryRaisePropertyChanged(string propertyName)
        {
            try
            {
                RaisePropertyChanged(propertyName);
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so a failing binding cannot abort the
                // model update or leave the input lock held.
                _logger.Error(string.Format("An error occurred while raising property changed notification for property {0} in {1}.", propertyName, this), exception);
            }
        }

        /// <summary>
        /// It caused internal errors or very "short freezes", when calling some methods within a bitmap renderer loop. Therefore call
        /// these getters not within the bitmap renderer loop but update the following properties of the ViewModel and reference the ViewModel
        /// properties within the bitmap renderer loop:<br/>
        /// * SelectedPaperSize<br/>
        /// * SelectedPageOrientation<br/>
        /// Bitmap renderer loop is use, because print service binds to update target events of both properties of the widget.
        /// </summary>
        private void RunUpdateTask(Action<IDisposable, string> update, IDisposable overlay, string propertyName)
        {
            // Model write and notification run later, through the dispatcher, not inside the
            // setter. Readers of the widget model can briefly see the old value after the view
            // model already holds the new one.
            new Task(() =>
            {
                IDisposable handOver = overlay;
                try
                {
                    //Handover to UI thread; task is started from the outside (printservice). Therefore there might be no access application/main window bound resources (e.g. DisablingOverlay).
                    _dispatcherContext.BeginInvoke(() => update(handOver, propertyName));
                }
                catch (Exception exception)
                {
                    // BeginInvoke threw, so the delegate never runs and the lock would otherwise
                    // stay held.
                    overlay?.Dispose();

                    _logger.Error("An error occurred on updating model using asynchronous callback to the user interface thread" + string.Format("(Instance: {0} - Property: {1} - Thread Name: {2} - Thread Id: {3}).", this, propertyName, Thread.CurrentThread.Name, Thread.CurrentThread.ManagedThreadId), exception);
                }
            }).Start();
        }

        #endregion Methods
    }
}
