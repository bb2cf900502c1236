/*
 * Runs an interactive media import session, from incoming files to stored media shown for the
 * current patient. Files arrive from a temporary-folder notification, a selection-dialog event or
 * a file dialog, and are wrapped as stream providers. They are then published in an evaluation
 * request whose callback gathers import items on a cancelable background runner while the UI is
 * locked. Gathered items come back through the IObserver subscription to the internal workflow
 * handler, which fills the view model and starts an interaction: workflow disabled,
 * patient-closing stakeholder attached, import view registered. ConfirmImport queues the items for
 * storage with EndInteraction as the completion callback. Both completion and cancellation go
 * through ResetInteractionState, which clears the shared interaction flags, the UI lock and the
 * active view.
 */
namespace Evvovik.ImportModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;

    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.Model.Common.HelperFunctions;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Services.NotificationService.Contracts;
    using VelnoLin.Shell.Contracts;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Tools.ActionQuery;
    using VelnoLin.Tools.Base;
    using VelnoLin.Tools.Context;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Progress;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Types;
    using Sex = VelnoLin.Tools.Sex;

    using Evvovik.Business.Import;
    using Evvovik.Business.Import.Contracts;
    using Evvovik.Business.Import.Contracts.Events;
    using Evvovik.ImportModule.InternalWorkflow;
    using Evvovik.ImportModule.Resources.Properties;
    using Evvovik.ImportModule.SelectFiles;
    using Evvovik.ImportModule.Utils;
    using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
    using Evvovik.Sidexis.Business.Common.Contracts.Help;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
    using Evvovik.Sidexis.Presentation.Common.Contracts;

    using File = System.IO.File;
    using OwsHelper = VelnoLin.Business.MediaManagement.Functions.OwsHelper;

    public class ImportController : IFileImportList, IClosable, IObserver<IEnumerable<IMediaImportItem>>
    {
        #region Fields

        /// <summary>
        /// Source of both the per-session ImportConfiguration read in StartInteraction and the
        /// lazily cached ImportLimitConfiguration.
        /// </summary>
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        /// <summary>
        /// One objection with empty text, created once and handed out by CanCloseQuery on every
        /// close query whatever the import state.
        /// </summary>
        private readonly QueryObjection _closeObjection;

        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Runs the gather actions off the calling thread; CanImport and the synchronous gather
        /// loops poll HasRunningTasks, and ResetInteractionState cancels everything it holds.
        /// </summary>
        private readonly CancelableSignallingTaskRunner _gatherRunner;

        private readonly ImportViewModel _importViewModel;

        private readonly IImportWorkerInternal _importWorker;

        private readonly ILayoutManager _layoutManager;

        private readonly IPatientClosable _patientClosable;

        private readonly IPatientManager _patientManager;

        private readonly IUserInputController _userInputController;

        private readonly IWorkflowManager _workflowManager;

        private readonly IMediaFactory _mediaFactory;

        private readonly IOwsFeatureInfo _featureInfo;
        
        private readonly IUIDispatcherContext _dispatcherContext;

        /// <summary>
        /// Handle from the most recent Subscribe call; Unsubscribe disposes it.
        /// </summary>
        private IDisposable mediaItemUnsubscriber;

        /// <summary>
        /// Backing flag that is only the first of several conditions checked by CanDragDropToList.
        /// </summary>
        private bool _canDragDropToList;

        private IDuplicateChecker _duplicateChecker;

        /// <summary>
        /// Cache filled on first read of ImportLimitConfiguration and never refreshed afterwards.
        /// </summary>
        private ImportLimitConfiguration _importLimitConfiguration;

        /// <summary>
        /// Layout wrapper registered while an interaction is active and null otherwise, so
        /// ResetInteractionState can tell whether a view needs disabling.
        /// </summary>
        private LayoutableView _importView;

        /// <summary>
        /// Built once in the constructor and rewrapped by a new LayoutableView for each
        /// interaction.
        /// </summary>
        private ImportView _importViewRaw;

        private LayoutableView _volumeOrMultipleFileSelection;

        private VolumeOrMultipleFileSelectionDialog _volumeOrMultipleFileSelectionRaw;

        /// <summary>
        /// Set by StartInteraction and cleared by ResetInteractionState; blocks a second start and
        /// keeps drag-drop allowed while the session itself has disabled the workflow.
        /// </summary>
        private bool _interactionStarted;

        private ILoggerService _loggerService;

        private IImageRepository _imageRepository;

        private ISelectFilesModel _selectFilesModel;
        
        /// <summary>
        /// Progress lock taken in ConfirmImport and held across the asynchronous storage until
        /// ResetInteractionState disposes it.
        /// </summary>
        private IDisposable _uiLock;

        private CancelPatientSelectionEvent _cancelPatientSelectionEvent;
        
        private RequestStreamProviderEvaluationEvent _requestStreamProviderEvaluationEvent;

        private readonly MediaImportListener _mediaImportListener;

        private IInternalWorkflowHandler _internalWorkflowHandler;

        private IGrayScaleAdjusterCapability _grayScaleAdjusterCapability;

        private ICadCamEditorCapability _cadCamEditorCapability;

        private ILogger _logger;

        #endregion

        #region Constructors and Destructors

        public ImportController(
            ILoggerService loggerService,
            IOwsEventAggregator eventAggregator,
            IWorkflowManager workflowManager,
            IPatientManager patientManager,
            ILayoutManager layoutManager,
            IImportWorkerInternal importWorker,
            IUserInputController userInputController,
            IPatientClosable patientClosable,
            IOwsCategorizedConfiguration categorizedConfiguration,
            IDuplicateChecker duplicateChecker,
            IImageRepository imageRepository,
            IInternalWorkflowHandler internalWorkflowHandler,
            IGrayScaleAdjusterCapability grayScaleAdjusterCapability,
            ICadCamEditorCapability cadCamEditorCapability,
            ISelectFilesModel selectFilesModel,
            IMediaFactory mediaFactory,
            INotificationReceiver notificationReceiver,
            IOwsFeatureInfo featureInfo,
            IUIDispatcherContext dispatcherContext,
            MediaImportListener mediaImportListener)
        {
            _dispatcherContext = dispatcherContext;
            _mediaImportListener = mediaImportListener;
            _loggerService = loggerService;
            _eventAggregator = eventAggregator;
            _workflowManager = workflowManager;
            _patientManager = patientManager;
            _layoutManager = layoutManager;
            _importWorker = importWorker;
            _userInputController = userInputController;
            _categorizedConfiguration = categorizedConfiguration;
            _patientClosable = patientClosable;
            _selectFilesModel = selectFilesModel;
            _mediaFactory = mediaFactory;
            _grayScaleAdjusterCapability = grayScaleAdjusterCapability;
            _cadCamEditorCapability = cadCamEditorCapability;
            _duplicateChecker = duplicateChecker;
            _imageRepository = imageRepository;
            _featureInfo = featureInfo;
            _interactionStarted = false;
            IsImportRunning = false;
            // Only sets the backing flag; the getter still applies the workflow and lock checks.
            CanDragDropToList = true;

            _gatherRunner = new CancelableSignallingTaskRunner(_eventAggregator, loggerService);
            _closeObjection = new QueryObjection(string.Empty);

            // The view model receives this controller, so it must exist before the view that is
            // built on it.
            _importViewModel = CreateImportViewModel();
            _importViewRaw = CreateImportView(_importViewModel);

            _internalWorkflowHandler = internalWorkflowHandler;
            // Must follow the handler assignment above, because the subscription uses that field
            // and media batches then arrive through OnNext.
            Subscribe(_internalWorkflowHandler);

            // Folder notifications feed straight into AddItems through
            // HandleTempImportFilesAvailableNotification.
            notificationReceiver.RegisterFor<TempImportFilesAvailableNotification>(this.HandleTempImportFilesAvailableNotification);
            // The handler is invoked on the UI thread because it builds a dialog and registers it
            // with the layout manager.
            this._eventAggregator.GetEvent<RaiseShowVolumeOrMultipleFileSelectionDialogEvent>().Subscribe(this.OnRaiseShowVolumeOrMultipleFileSelectionDialog, OwsThreadOption.UIThread, false);

            // Both events are cached once so later publishes need no aggregator lookup.
            _cancelPatientSelectionEvent = _eventAggregator.GetEvent<CancelPatientSelectionEvent>();
            _requestStreamProviderEvaluationEvent = _eventAggregator.GetEvent<RequestStreamProviderEvaluationEvent>();
            _logger = loggerService.GetLogger(typeof(ImportController));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True only if the backing flag is set, an interaction is running or the workflow is
        /// enabled, and neither the UI nor the exclusive workflow is locked; for example, during a
        /// session the workflow is disabled but the flag and _interactionStarted still allow drops
        /// if nothing is locked.
        /// </summary>
        public bool CanDragDropToList
        {
            get
            {
                if (!_canDragDropToList)
                {
                    return false;
                }

                if (!_interactionStarted && !_workflowManager.IsWorkflowEnabled)
                {
                    return false;
                }

                return !_userInputController.IsUiLocked() && !ExclusiveWorkflow.IsLocked;
            }

            set
            {
                _canDragDropToList = value;
            }
        }

        /// <summary>
        /// False while a confirmed import is being stored or any gather task is still running on
        /// the runner.
        /// </summary>
        public bool CanImport
        {
            get
            {
                return !IsImportRunning && !_gatherRunner.HasRunningTasks;
            }
        }

        /// <summary>
        /// Filled from the station configuration each time an interaction starts, unless
        /// StartInteraction gets an override.
        /// </summary>
        public bool DeleteFilesDefault { get; private set; }

        public bool ImportDuplicatesDefault { get; private set; }

        /// <summary>
        /// Loaded from station-specific configuration on first access only, so later configuration
        /// changes are not seen by this instance.
        /// </summary>
        public ImportLimitConfiguration ImportLimitConfiguration
        {
            get
            {
                if (_importLimitConfiguration == null)
                {
                    _importLimitConfiguration =
                        _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>();
                }

                return _importLimitConfiguration;
            }
        }

        public bool IsImportRunning { get; private set; }

        #endregion

        /// <summary>
        /// Case-insensitive suffix test: "SCAN.STL" matches, "scan.stl.bak" does not.
        /// </summary>
        public bool IsStlFileString(string filePath)
        {
            return filePath.ToLowerInvariant().EndsWith(".stl");
        }
        /// <summary>
        /// Items are not gathered here; the published event carries the stream providers together
        /// with a callback, and whoever handles it calls GatherImportResultsSynchronous with the
        /// streams.
        /// </summary>
        public void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride)
        {
            this._requestStreamProviderEvaluationEvent.Publish(new StreamProviderEvaluationEventArgs(streams => this.GatherImportResultsSynchronous(streams), streamProviders));
        }

        /// <summary>
        /// Same as AddItems, but the callback also captures the STL paths so they become a CAD/CAM
        /// case during gathering.
        /// </summary>
        public void AddItemsAndSTLFiles(IEnumerable<IStreamProvider> streamProviders, IEnumerable<string> stlFilePaths, bool? deleteOverride)
        {
            this._requestStreamProviderEvaluationEvent.Publish(new StreamProviderEvaluationEventArgs(streams => this.GatherImportResultsAndCadCamCaseSynchronous(streams, stlFilePaths), streamProviders));
        }
        #region Public Methods and Operators
        public void CancelItemSelection()
        {
            CancelInteraction();
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _closeObjection.AsEnumerable();
        }

        /// <summary>
        /// Marks the import as running so CanImport turns false, and locks the UI until
        /// EndInteraction resets state. It stamps every item with the current patient, which is
        /// null if no patient manager or patient is present.
        /// </summary>
        public void ConfirmImport(IList<IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplicates)
        {
            IsImportRunning = true;
            _uiLock = _userInputController.LockWithProgress();

            foreach (var mediaImportItem in itemsToImport)
            {
                mediaImportItem.AssignedPatient = GetCurrentPatientModel();
            }

            _importWorker.QueueForStorage(itemsToImport, deleteFilesAfterImport, importDuplicates, EndInteraction);
        }

        /// <summary>
        /// The null-conditional yields null when no patient manager was supplied.
        /// </summary>
        public IPatientModel GetCurrentPatientModel()
        {
            return _patientManager?.CurrentPatientModel;
        }

        public void OnClosed()
        {
        }

        public void OnClosing()
        {
            _importViewModel?.Dispose();
        }

        /// <summary>
        /// Uses the preserved view as the workspace to return to, or the current workspace if none
        /// is given. Each call builds a new dialog and replaces the fields from any earlier call.
        /// </summary>
        public void ShowVolumeOrMultipleFileSelectionDialog(IList<string> items, IList<string> stlFiles, LayoutableView preservedWorkspaceView = null)
        {
            var lastWorkspace = preservedWorkspaceView ?? _layoutManager.CurrentWorkspace;
            var viewModel = new VolumeOrMultipleFileSelectionViewModel(_internalWorkflowHandler, _workflowManager, items, stlFiles, lastWorkspace, _featureInfo);
            _volumeOrMultipleFileSelectionRaw = new VolumeOrMultipleFileSelectionDialog(viewModel);
            _volumeOrMultipleFileSelection = new LayoutableView(_volumeOrMultipleFileSelectionRaw);
            _layoutManager.TryRegisterView(_volumeOrMultipleFileSelection);
        }

        /// <summary>
        /// Keeps only the latest subscription handle, so after repeated calls only the last one can
        /// be released through Unsubscribe.
        /// </summary>
        public virtual void Subscribe(IObservable<IEnumerable<IMediaImportItem>> provider)
        {
            mediaItemUnsubscriber = provider.Subscribe(this);
        }

        public virtual void Unsubscribe()
        {
            mediaItemUnsubscriber.Dispose();
        }

        /// <summary>
        /// Each batch replaces the view model's items; StartInteraction ignores calls after the
        /// first until state is reset.
        /// </summary>
        public void OnNext(IEnumerable<IMediaImportItem> value)
        {
            OnMediaSelected(value);
        }

        /// <summary>
        /// Errors and completion from the handler's stream are ignored, and the subscription stays
        /// in place.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        /// <summary>
        /// Chooses the STL-aware path only when at least one STL file was picked, then re-enables
        /// dropping onto the list.
        /// </summary>
        public void StartImportFromFileDialog(IEnumerable<IStreamProvider> selectedItems, IEnumerable<string> stlFiles)
        {
            if (stlFiles.Any())
            {
                this.AddItemsAndSTLFiles(selectedItems, stlFiles, null);
            }
            else
            {
                this.AddItems(selectedItems, null);
            }

            this.CanDragDropToList = true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Import errors come first, followed by duplicates, in one list used for the failure
        /// message.
        /// </summary>
        private static IList<string> GetAllImportErrors(IImportResult result)
        {
            return result.NotImportedFilesDueToImportError.Concat(result.NotImportedDuplicates).ToList();
        }

        /// <summary>
        /// Splits the selection by the .stl suffix; both sequences are materialized before the
        /// dialog is built.
        /// </summary>
        private void OnRaiseShowVolumeOrMultipleFileSelectionDialog(RaiseShowVolumeOrMultipleFileSelectionDialogEventArgs eventArgs)
        {
            IEnumerable<string> stlFiles = eventArgs.FilesSelectionList.Where(this.IsStlFileString);
            IEnumerable<string> filesSelectionList = eventArgs.FilesSelectionList.Where((fileName) => !this.IsStlFileString(fileName));

            this.ShowVolumeOrMultipleFileSelectionDialog(filesSelectionList.ToList(), stlFiles.ToList(), eventArgs.PreviousView);
        }

        /// <summary>
        /// Acts only when the folder path is non-empty and the directory exists, then passes every
        /// top-level file in it to AddItems without separating out .stl files.
        /// </summary>
        private void HandleTempImportFilesAvailableNotification(TempImportFilesAvailableNotification notification)
        {
            if (!(notification?.FolderPath ?? string.Empty).IsNullOrEmpty() && Directory.Exists(notification?.FolderPath))
            {
                var filesList = Directory.GetFiles(notification?.FolderPath).ToList();
                this.OnFilesSelected(filesList);
            }
        }

        private void OnFilesSelected(IList<string> fileList)
        {
            this.AddItems(fileList.BuildStreamProviders(), null);
        }

        /// <summary>
        /// Does nothing when there is no active view or it is not a UIElement. The change is
        /// marshalled to the UI thread and applied later. The view is captured in a local so the
        /// queued update still works after ResetInteractionState clears _importView.
        /// </summary>
        private void UpdateEnableStateOfViewAsync(bool enable)
        {
            var view = this._importView?.View as UIElement;

            if (view is null)
            {
                return;
            }

            this._dispatcherContext.BeginInvoke(() => view.IsEnabled = enable);
        }

        /// <summary>
        /// The list is materialized before handing it over, so the view model does not re-enumerate
        /// the source.
        /// </summary>
        private void OnMediaSelected(IEnumerable<IMediaImportItem> mediaImportItems)
        {
            _importViewModel.UpdateImportItems(mediaImportItems.ToList());

            StartInteraction();
        }

        /// <summary>
        /// Resets the session, disposes the view model and asks listeners to cancel the pending
        /// patient selection.
        /// </summary>
        private void CancelInteraction()
        {
            ResetInteractionState();

            _importViewModel.Dispose();

            this._cancelPatientSelectionEvent.Publish(true);
        }

        private ImportView CreateImportView(ImportViewModel importViewModel)
        {
            return new ImportView(importViewModel, _workflowManager);
        }

        /// <summary>
        /// Progress sequences come from a factory, so the view model gets a fresh sequence each
        /// time it invokes it.
        /// </summary>
        private ImportViewModel CreateImportViewModel()
        {
            return new ImportViewModel(
                this,
                this._eventAggregator,
                _duplicateChecker,
                () => new ProgressSequence(this._eventAggregator, this._loggerService),
                _imageRepository,
                _grayScaleAdjusterCapability,
                _cadCamEditorCapability,
                _selectFilesModel,
                _layoutManager,
                _mediaFactory,
                _patientManager,
                _userInputController,
                _dispatcherContext);
        }

        /// <summary>
        /// Runs as the storage worker's completion callback. State is reset first, so the UI lock
        /// is released before any failure message appears. Failures are then reported, and the
        /// imported media are looked up by GUID and shown.
        /// </summary>
        private void EndInteraction(IImportResult result)
        {
            ResetInteractionState();
            IList<string> notImportedFilesError = GetAllImportErrors(result);

            if (notImportedFilesError.Any())
            {
                var notImportedFilesString = new StringBuilder();
                // Caps the message at 20 names; for example, 25 failures list the first 20 and
                // drop the remaining 5 with no indication.
                foreach (var notImportedFile in notImportedFilesError.Take(20))
                {
                    notImportedFilesString.AppendLine(notImportedFile);
                }

                var errorMessage = $"{Evvovik.ImportModule.Resources.Properties.Resources.ImportFailedMessage}:\n{notImportedFilesString}";
                this._eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(errorMessage, null, false));
            }

            _logger.Info("Getting imported media summaries for display");
            var importedMediaSummaries = this._mediaImportListener.GetMediaSummaries(result.ImportedMediaGuids);

            _logger.Info("Trying to display imported media");
            var selectionOk = this._mediaImportListener.DisplayNewMedia(importedMediaSummaries, false, false);

            // A failed display means the media list or viewer is no longer on the current patient.
            if (!selectionOk)
            {
                // Some media were imported but the media list or viewer show a different patient (e.g. through navigation).
                // This should not happen but if it does anyway we need to reset to the current patient.
                this._cancelPatientSelectionEvent.Publish(true);
                return;
            }

            _logger.Info("Displaying imported media successful");
        }

        /// <summary>
        /// Blocks the caller: the UI is locked with progress, the runner executes the action with a
        /// CancellationToken passed as object, and the caller polls every 100 ms until no task
        /// remains. The items travel back through the captured result variable, not the returned
        /// ImportResult. A cancellation before gathering leaves an empty list, while one after
        /// gathering still returns the gathered items.
        /// </summary>
        private IList<IMediaImportItem> GatherImportResultsSynchronous(IEnumerable<IStreamProvider> streamProviders)
        {
            List<IMediaImportItem> result = new List<IMediaImportItem>();
            using (this._userInputController.LockWithProgress())
            {
                Func<object, IImportResult> action = (par) =>
                {
                    CancellationToken cancellationToken = (CancellationToken)par;
                    cancellationToken.ThrowIfCancellationRequested();

                    result = this._importWorker.GatherAllImportItems(streamProviders.ToArray(), true, cancellationToken);

                    cancellationToken.ThrowIfCancellationRequested();

                    return new ImportResult();
                };

                this._gatherRunner.AddAndExecute(action);
                // The wait covers every task on the shared runner, not only the one just added.
                while (this._gatherRunner.HasRunningTasks)
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like GatherImportResultsSynchronous, but inside the same background action it also
        /// loads a CAD/CAM case from the STL paths. That case is appended as one extra item after
        /// the gathered items. The STL paths are enumerated on the runner's thread.
        /// </summary>
        private IList<IMediaImportItem> GatherImportResultsAndCadCamCaseSynchronous(IEnumerable<IStreamProvider> streamProviders, IEnumerable<string> stlFilePaths)
        {
            List<IMediaImportItem> result = new List<IMediaImportItem>();
            using (this._userInputController.LockWithProgress())
            {
                Func<object, IImportResult> action = (par) =>
                {
                    CancellationToken cancellationToken = (CancellationToken)par;
                    cancellationToken.ThrowIfCancellationRequested();
                    result = this._importWorker.GatherAllImportItems(streamProviders.ToArray(), true, cancellationToken);
                    var stlFileList = stlFilePaths.ToArray();
                    if (stlFileList.Any())
                    {
                        var cadCamMedia = _internalWorkflowHandler.LoadCadCamCaseForSTlFiles(stlFileList);
                        result.Add(cadCamMedia);
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    return new ImportResult();
                };

                this._gatherRunner.AddAndExecute(action);
                while (this._gatherRunner.HasRunningTasks)
                {
                    Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Safe to call when no session is active: the view and lock are checked for null before
        /// use. Gather tasks are cancelled, the stakeholder is detached and the workflow is
        /// re-enabled, so drag-drop and other workflows work again afterwards.
        /// </summary>
        private void ResetInteractionState()
        {
            _interactionStarted = false;
            IsImportRunning = false;

            this._gatherRunner.CancelAll();

            _patientClosable.DetachPatientClosingStakeholder(this);
            _workflowManager.EnableWorkflow();

            if (_importView != null)
            {
                // Must run before the field is nulled, because UpdateEnableStateOfViewAsync reads
                // the view from _importView.
                this.UpdateEnableStateOfViewAsync(false);
                _importView = null;
            }

            if (_uiLock != null)
            {
                _uiLock.Dispose();
                _uiLock = null;
            }
        }

        /// <summary>
        /// Returns at once if a session is active, so later media batches only refresh the items.
        /// An explicit override takes precedence over the configured delete setting, for example
        /// false overriding a configured true.
        /// </summary>
        private void StartInteraction(bool? deleteOverride = null)
        {
            if (_interactionStarted) return;
            _interactionStarted = true;

            _patientClosable.AttachPatientClosingStakeholder(this);
            _workflowManager.DisableWorkflow();
            var importConfiguration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportConfiguration>();

            DeleteFilesDefault = deleteOverride.HasValue ? deleteOverride.Value : importConfiguration.DeleteFiles;
            ImportDuplicatesDefault = importConfiguration.ImportDuplicates;

            // A new layout wrapper around the same raw view is created each session; it is
            // enabled, with the update queued to the UI thread, and then registered.
            _importView = new LayoutableView(_importViewRaw);

            _importView.RegisterContextHelp(Help.HelpFilename, Evvovik.ImportModule.Resources.Properties.Resources.HelpTitle);
            this.UpdateEnableStateOfViewAsync(true);
            _layoutManager.TryRegisterView(_importView);
        }
        #endregion
    }

    /// <summary>
    /// Supplies a placeholder patient picture chosen by sex: male and female get their own icons,
    /// and any other value keeps the generic dummy icon. Each read of Image builds the URI again
    /// and loads the image anew.
    /// </summary>
    public class PatientDummy
    {
        public PatientDummy(Sex gender)
        {
            _gender = gender;
        }
        private Sex _gender;
        public ImageSource Image
        {
            get
            {
                Uri uriSource = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconDummy.png", UriKind.Absolute);
                switch (_gender)
                {
                    case Sex.Male: uriSource = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconMale.png", UriKind.Absolute); break;
                    case Sex.Female: uriSource = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconFemale.png", UriKind.Absolute); break;
                }

                return ImageHelper.LoadFromUri(uriSource);
            }
        }
    }
}
