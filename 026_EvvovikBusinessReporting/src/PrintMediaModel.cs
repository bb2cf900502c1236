using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using VelnoLin.Tools.Types;
using VelnoLin.Business.Model.Contracts.Events;
using System.Windows;
using System.Printing;
using VelnoLin.Tools.Exceptions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools;
using PageOrientation = VelnoLin.Presentation.Printing.Contracts.PageOrientation;
using HipaaConfigurationChangedEvent = Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent;

namespace Evvovik.Business.Reporting
{
    public partial class PrintMediaModel : NotifyPropertyChangedBase, IPrintMediaModel
    {
        #region Fields

        private readonly object _processingLock = new object();
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly Func<IPrinterPropertiesDialogAdapter> _printerPropertiesDialogFactory;
        private readonly IUserInputController _userInputController;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IReportXpsDocumentCreator _reportXpsDocumentCreator;
        private readonly ILogger _logger;
        private readonly IRuleEvaluator<IReportBuilderRule, Type> _ruleEvaluator;
        private readonly IPrintService _printService;
        private Action _finishAction;
        private XpsDocument _xpsDocument;
        private PreviewPrintWorkflowResult _currentPreviewPrintWorkflowResult;
        private bool _isPatientInfoAnonymized;
        private FixedDocumentSequence _printDocument;
        private bool _isProcessing;
        private IDisposable _printOverlay;
        private IInteractionContext<PrintPreviewAction> _interactionContext;
        private readonly IEnumerable<PageOrientation> _availablePageOrientations = new List<PageOrientation>();

        #endregion Fields

        #region Constructors

        public PrintMediaModel(IPrintService printService, ILoggerService loggerService, IRuleEvaluator<IReportBuilderRule, Type> ruleEvaluator, IOwsEventAggregator eventAggregator, Func<IPrinterPropertiesDialogAdapter> printerPropertiesDialogFactory, IUserInputController userInputController, IUIDispatcherContext dispatcherContext, IReportXpsDocumentCreator reportXpsDocumentCreator)
        {
            _logger = loggerService.GetLogger(GetType());
            _ruleEvaluator = ruleEvaluator;
            _printService = printService;
            _eventAggregator = eventAggregator;
            _printerPropertiesDialogFactory = printerPropertiesDialogFactory;
            _userInputController = userInputController;
            _dispatcherContext = dispatcherContext;
            _reportXpsDocumentCreator = reportXpsDocumentCreator;
        }

        #endregion Constructors

        #region Properties

        public IInteractionContext<PrintPreviewAction> InteractionContext { get => _interactionContext; set => _interactionContext = value; }

        public IEnumerable<PageOrientation> AvailablePageOrientations => _availablePageOrientations;

        public IEnumerable<IPrinter> AvailablePrinters => _printService.AvailablePrinters;

        public IPrinter SelectedPrinter
        {
            get => _printService.CurrentPrinter;
            set
            {
                // Reference comparison. Reselecting the same printer neither re-renders the
                // preview nor raises change notifications.
                if (value == _printService.CurrentPrinter)
                {
                    return;
                }
                _printService.CurrentPrinter = value;
                // SafePrintAction is not shown here. The notify-and-re-render pair is passed to it
                // as one unit so the property notification and the preview update stay together.
                SafePrintAction(() =>
                {
                    RaisePropertyChanged(nameof(SelectedPrinter));
                    ReRenderPreview();
                });
            }
        }

        public IEnumerable<PaperSize> AvailablePaperSizes
        {
            get
            {
                try
                {
                    // Reading the supported sizes can fail inside the print system. The error is
                    // published and an empty list is returned, so the binding still gets a value.
                    return _printService.CurrentPrinter?.SupportedPaperSizes ?? new List<PaperSize>();
                }
                catch (Exception ex)
                {
                    PublishErrorMessage(ex);
                    return new List<PaperSize>();
                }
            }
        }

        public PaperSize SelectedPaperSize
        {
            get => _printService.CurrentPrinter?.PageSize;
            set
            {
                var currentPrinter = _printService.CurrentPrinter;
                // With no printer selected, the setter ignores the value, because the paper size
                // lives on the printer.
                if (currentPrinter == null || Equals(currentPrinter.PageSize, value))
                {
                    return;
                }
                currentPrinter.PageSize = value;
                SafePrintAction(() =>
                {
                    RaisePropertyChanged(nameof(SelectedPaperSize));
                    ReRenderPreview();
                });
            }
        }

        public bool IsPatientInfoAnonymized
        {
            get => _isPatientInfoAnonymized;
            set
            {
                if (_isPatientInfoAnonymized == value)
                {
                    return;
                }

                _isPatientInfoAnonymized = value;
                SafePrintAction(() =>
                    {
                        RaisePropertyChanged(nameof(IsPatientInfoAnonymized));
                        ReRenderPreview();
                    });
            }
        }

        public PageOrientation SelectedPageOrientation
        {
            // With no printer selected, this reports the enum default and not a real orientation.
            get => SelectedPrinter?.PageOrientation ?? default(PageOrientation);
            set
            {
                var currentPrinter = SelectedPrinter;
                if (currentPrinter == null || currentPrinter.PageOrientation == value)
                {
                    return;
                }

                currentPrinter.PageOrientation = value;
                SafePrintAction(() =>
                {
                    RaisePropertyChanged(nameof(SelectedPageOrientation));
                    ReRenderPreview();
                });
            }
        }

        public FixedDocumentSequence PrintDocument
        {
            get => _printDocument;
            set => CompareSetRaiseProperty(ref _printDocument, value, () => PrintDocument);
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The check of _isProcessing is done under the lock, but the printer and XPS checks after
        /// it are not. The answer can therefore change before the caller acts on it.
        /// </summary>
        public bool CanRenderPrintDocument()
        {
            try
            {
                lock (_processingLock)
                {
                    if (_isProcessing)
                    {
                        return false;
                    }
                }
                return (_printService.CurrentPrinter != null) && (_xpsDocument != null);
            }
            catch (Exception exception)
            {
                PublishErrorMessage(exception);
                return false;
            }
        }

        /// <summary>
        /// Sets _isProcessing under the lock before dispatching, so a second call made before the
        /// first one finishes returns without doing anything. The overlay work clears the flag in
        /// Finish(IDisposable).
        /// </summary>
        public void RenderPrintDocument()
        {
            try
            {
                lock (_processingLock)
                {
                    if (_isProcessing)
                    {
                        return;
                    }
                    _isProcessing = true;
                }
                // This resolves to the private RenderPrintDocument(IDisposable) overload, which
                // runs later on the UI dispatcher.
                DispatchActionUsingOverlay(RenderPrintDocument);
            }
            catch (Exception exception)
            {
                PublishErrorMessage(exception);
            }
        }

        public void OpenPrinterProperties()
        {
            try
            {
                var currentPrinter = _printService.CurrentPrinter;
                if (currentPrinter == null)
                {
                    return;
                }
                var dialog = _printerPropertiesDialogFactory();
                // The native orientation is read before the dialog opens. The model's
                // PageOrientation is overwritten only when the dialog changed the native
                // orientation, so a separately chosen model orientation survives a dialog that
                // left it alone.
                var orientationBeforePrinterPropertiesDialog = currentPrinter.NativePageOrientation;
                var dialogResult = dialog.ShowDialog(currentPrinter);
                if (dialogResult == true)
                {
                    var orientationAfterPrinterPropertiesDialog = currentPrinter.NativePageOrientation;
                    if (orientationBeforePrinterPropertiesDialog != orientationAfterPrinterPropertiesDialog)
                    {
                        currentPrinter.PageOrientation = orientationAfterPrinterPropertiesDialog;
                    }
                    // Raising SelectedPrinter lets bindings re-read the paper size and orientation
                    // values that the dialog may have changed.
                    RaisePropertyChanged(nameof(SelectedPrinter));
                    ReRenderPreview();
                }
            }
            catch (Exception exception)
            {
                PublishErrorMessage(exception);
            }
        }

        /// <summary>
        /// Builds the first preview and then subscribes to HIPAA configuration changes.
        /// CleanupState undoes the subscription. Every failure, including the missing-rule
        /// exception thrown below, is reported through PublishErrorMessage and not passed to the
        /// caller.
        /// </summary>
        public void Start(object printObject, Action finishAction)
        {
            try
            {
                _finishAction = finishAction;
                var reportBuilderRule = _ruleEvaluator.Validate(printObject.GetType());
                if (reportBuilderRule == null)
                {
                    _logger.Error("Could not retrieve printing rule for object type " + printObject.GetType());
                    // Passing null makes ChooseResource fall through to the general error text,
                    // and the exception thrown next is published a second time by the catch.
                    PublishErrorMessage(null);
                    throw new OwsInvalidOperationException("ReportBuilder is not available.");
                }
                var reportBuilder = reportBuilderRule.CreateBuilder(printObject);
                if (reportBuilder == null)
                {
                    throw new OwsInvalidOperationException("ReportBuilder is not available.");
                }
                BuildReportPreview(reportBuilder, GetSettings(true));
                // This subscription is reached only if BuildReportPreview returns without
                // throwing.
                _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Subscribe(OnHipaaConfigChanged, OwsThreadOption.UIThread, true);
            }
            catch (Exception exception)
            {
                PublishErrorMessage(exception);
            }
        }

        public bool CanFinish()
        {
            lock (_processingLock)
            {
                return !_isProcessing;
            }
        }

        public void Finish()
        {
            try
            {
                DispatchActionUsingOverlay(Finish);
            }
            catch (Exception exception)
            {
                PublishErrorMessage(exception);
            }
        }

        /// <summary>
        /// Clearing the current result makes later ReRenderPreview calls do nothing and makes a
        /// pending RenderPrintDocument return early.
        /// </summary>
        public void CleanupState()
        {
            try
            {
                _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Unsubscribe(OnHipaaConfigChanged);
                _currentPreviewPrintWorkflowResult = null;
            }
            catch (Exception exception)
            {
                PublishErrorMessage(exception);
            }
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// The parameter is object so that null is accepted. Null and unrecognised types get the
        /// general error text.
        /// </summary>
        private static string ChooseResource(object exception)
        {
            if (exception is ReportPageTooSmallException)
            {
                return Resources.ErrorRenderSize;
            }
            if (exception is PrintSystemException)
            {
                return string.Format(Resources.PrintError_PrintSystemException, ((Exception)exception).Message);
            }
            return Resources.PrintErrorGeneral;
        }

        /// <summary>
        /// Runs the action, and on the first PrintSystemException calls refreshAction once and runs
        /// the action again. A second PrintSystemException goes to failAction and ends the loop.
        /// Exceptions of any other type are not caught and reach the caller.
        /// </summary>
        private static void TryRefreshRetry(Action action, Action refreshAction, Action<PrintSystemException> failAction)
        {
            var isRefreshCalled = false;
            bool hasException;
            do
            {
                hasException = false;
                try
                {
                    action();
                }
                catch (PrintSystemException exception)
                {
                    hasException = true;
                    if (isRefreshCalled)
                    {
                        failAction(exception);
                        return;
                    }
                    else
                    {
                        // The refresh is called at most once per call, so the loop never runs the
                        // action more than twice.
                        refreshAction();
                        isRefreshCalled = true;
                    }
                }
            } while (hasException);
        }

        private void ReRenderPreview()
        {
            // Does nothing until a preview result exists. The builder stored with the last result
            // is reused with fresh preview settings.
            _currentPreviewPrintWorkflowResult?.ReRenderRequest?.Invoke(_currentPreviewPrintWorkflowResult.Builder, GetSettings(true));
        }

        private void OnPrintPreview(PreviewPrintWorkflowResult payload)
        {
            // The new result replaces the old one even when its document is null, so a later
            // re-render still has a builder after a failed build.
            _currentPreviewPrintWorkflowResult = payload;
            RaisePropertyChanged(nameof(IsPatientInfoAnonymized));
            UpdateDocument(_currentPreviewPrintWorkflowResult?.Document);
        }

        private void BuildReportPreview(IReportBuilder builder, ReportBuildSettings settings)
        {
            SafePrintAction(() =>
            {
                builder.BuildReport(settings,
                    ReportStyles.Default,
                    result => OnReportPreviewCreated(builder, result),
                    exception => OnReportPreviewFailed(builder, exception));
            });
        }

        private void BuildReport(IReportBuilder builder, ReportBuildSettings settings, Action<DocumentPaginator> documentHandler)
        {
            SafePrintAction(() =>
            {
                builder.BuildReport(settings,
                    ReportStyles.Default,
                    reportResult => documentHandler(reportResult.Document),
                    exception =>
                    {
                        OnReportPreviewFailed(builder, exception);
                        var overlay = _printOverlay;
                        _printOverlay = null;
                        Finish(overlay);
                    });
            });
        }

        private void OnReportPreviewCreated(IReportBuilder builder, ReportResult reportResult)
        {
            OnPrintPreview(new PreviewPrintWorkflowResult(builder: builder,
                document: reportResult.Document,
                reRenderRequest: BuildReportPreview,
                createPrintableDocument: BuildReport));
        }

        /// <summary>
        /// The failure is shown to the user and the preview is cleared, while re-render and print
        /// requests stay available.
        /// </summary>
        private void OnReportPreviewFailed(IReportBuilder builder, Exception exception)
        {
            PublishErrorMessage(exception);
            OnPrintPreview(new PreviewPrintWorkflowResult(
                builder: builder,
                document: null,
                reRenderRequest: BuildReportPreview,
                createPrintableDocument: BuildReport));
        }

        /// <summary>
        /// The previous XpsDocument is closed before it is replaced, so only one preview package
        /// stays open at a time. A null document leaves PrintDocument null, which makes
        /// CanRenderPrintDocument return false.
        /// </summary>
        private void UpdateDocument(DocumentPaginator document)
        {
            _xpsDocument?.InvokeOnInstanceIfNotNull(x => x.Close());
            _xpsDocument = document != null ? _reportXpsDocumentCreator.CreateReport(document) : null;
            PrintDocument = _xpsDocument?.InvokeOnInstanceIfNotNull(x => x.GetFixedDocumentSequence());
            // Raised unconditionally, because CompareSetRaiseProperty may skip notifying when the
            // sequence compares equal.
            RaisePropertyChanged(nameof(PrintDocument));
        }

        private ReportBuildSettings GetSettings(bool preview)
        {
            // CurrentPrinter is dereferenced without a null check. Every caller of GetSettings
            // therefore needs a selected printer, or this throws.
            var pageSize = (Size)_printService.CurrentPrinter.PageSize;
            var pageResolution = _printService.CurrentPrinter.PageResolution;
            // The smaller axis of the page resolution is used for printing, for example 600 x 1200
            // gives 600 DPI.
            var minXy = Math.Min(pageResolution.X, pageResolution.Y);
            return new ReportBuildSettings
            {
                AnonymizePatient = IsPatientInfoAnonymized,
                TargetDPI = preview ? 192.0 : minXy,
                TargetSize = pageSize,
                LayoutFormat = _printService.CurrentPrinter.PageOrientation.ToReportLayoutFormat(),
                ShowFindings = true
            };
        }

        private void OnHipaaConfigChanged(object payload)
        {
            SafePrintAction(ReRenderPreview);
        }

        private void PublishErrorMessage(Exception exception)
        {
            if (exception is PrintSystemException)
            {
                _logger.Error("Unexpected Windows print system exception was thrown", exception);
            }
            else
            {
                _logger.Error("Could not complete print workflow.", exception);
            }
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(ChooseResource(exception), null, false));
        }

        /// <summary>
        /// Asynchronously executes the action on the dispatcher while a progress overlay locks the user input.
        /// </summary>
        /// <param name="action">The action which capsulate task. This action is not garanteed to be called on the same thread or "in same order".</param>
        private void DispatchActionUsingOverlay(Action<IDisposable> action)
        {
            var overlay = _userInputController.LockWithProgress();
            try
            {
                Task.Factory.StartNew(() => DispatchUserInterfaceAction(action, overlay));
            }
            catch
            {
                overlay?.Dispose();
                throw;
            }
        }

        private void DispatchUserInterfaceAction(Action<IDisposable> action, IDisposable overlay)
        {
            try
            {
                // The action is queued and not awaited. Exceptions thrown inside the action when
                // it runs are not caught by this try block.
                _dispatcherContext.BeginInvoke(() => action(overlay));
            }
            catch (Exception exception)
            {
                // On exception release the overlay and log error info.
                overlay?.Dispose();
                _logger.Warn("An error occurred during asynchronous dispatch call for a given action " +
                                $"(Instance: {this} - Thread Name: {Thread.CurrentThread.Name} - " +
                                $"Thread Id: {Thread.CurrentThread.ManagedThreadId})", exception);
            }
        }

        private void TrackPrintEvent(IReportBuilder reportBuilder)
        {
            if (!(reportBuilder is MediaWorkspaceReportBuilder))
            {
                return;
            }
        }

        /// <summary>
        /// Runs on the dispatcher behind the overlay. _isProcessing stays true until
        /// Finish(overlay) clears it, so the overlay and the flag are released once the printable
        /// document has been printed, or when there is no preview or the document cannot be built.
        /// </summary>
        private void RenderPrintDocument(IDisposable overlay)
        {
            var previewPrintWorkflowResult = _currentPreviewPrintWorkflowResult;
            if (previewPrintWorkflowResult == null)
            {
                Finish(overlay);
                return;
            }
            _printOverlay = overlay;
            // Print settings use the printer's own resolution, while the preview is always built
            // at 192 DPI.
            var settings = GetSettings(false);
            // The callback reads _currentPreviewPrintWorkflowResult again when it runs, not the
            // captured local. If CleanupState has already cleared the field by then,
            // TrackPrintEvent gets null.
            previewPrintWorkflowResult.CreatePrintableDocument(_currentPreviewPrintWorkflowResult.Builder, settings, documentPaginator =>
            {
                TrackPrintEvent(_currentPreviewPrintWorkflowResult?.Builder);
                // PrintAndFinish releases the overlay and clears _isProcessing even if Print
                // throws.
                PrintAndFinish(documentPaginator, overlay);
            });
        }

        private void PrintAndFinish(DocumentPaginator documentPaginator, IDisposable overlay)
        {
            try
            {
                Print(documentPaginator);
            }
            finally
            {
                Finish(overlay);
            }
        }

        /// <summary>
        /// The finish action and cleanup may throw, but the processing flag is always cleared and
        /// the overlay disposed.
        /// </summary>
        private void Finish(IDisposable overlay)
        {
            try
            {
                _finishAction?.Invoke();
                CleanupState();
            }
            finally
            {
                lock (_processingLock)
                {
                    _isProcessing = false;
                }
                overlay?.Dispose();
            }
        }

        private void Print(DocumentPaginator documentPaginator)
        {
            // Print orientation comes from the layout of the built report, not from the model's
            // selected orientation. Anything other than landscape, or a paginator with no
            // IReportDocument source, prints as portrait.
            var xpsDocument = _reportXpsDocumentCreator.CreateReport(documentPaginator);
            var reportDocument = documentPaginator?.Source as IReportDocument;
            var printer = _printService.CurrentPrinter;
            if (reportDocument != null)
            {
                PageOrientation printTicketOrientation;
                switch (reportDocument.LayoutFormat)
                {
                    case ReportLayoutFormats.Landscape:
                        printTicketOrientation = PageOrientation.Landscape;
                        break;
                    default:
                        printTicketOrientation = PageOrientation.Portrait;
                        break;
                }
                printer.FinalizePrintTicketForPrinting(printTicketOrientation);
            }
            else
            {
                printer.FinalizePrintTicketForPrinting(PageOrientation.Portrait);
            }

            _printService.Print(xpsDocument, printer);
        }

        #endregion Private Methods
    }
}
