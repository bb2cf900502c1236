/*
 * Runs one interactive import session. Paths that are dropped or chosen become file stream
 * providers. These are gathered into import items on a cancellable background runner, given a
 * fallback patient where needed, and published to the import view through UpdateImportItemsEvent.
 * The first AddItems call starts the session: it remembers the current workspace, disables the
 * workflow, attaches as a patient-closing stakeholder and shows the import view. ConfirmImport
 * locks the UI and queues storage with EndInteraction as the callback, while CancelItemSelection
 * ends the session without importing. Both endings go through ResetInteractionState, which undoes
 * the start steps and then restores the remembered workspace unless new media is displayed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Import;
using Evvovik.Business.Import.Contracts;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common;
using Help = Evvovik.Sidexis.Business.Common.Contracts.Help.Help;
using Evvovik.Import.Resources.Properties;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    public class ImportModel : IImportModel, IClosable
    {
        private readonly IPatientManager _patientManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;
        private readonly ImportConfiguration _importConfiguration;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IImportWorkerInternal _importWorker;
        private readonly IUserInputController _userInputController;
        private readonly IPatientClosable _patientClosable;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private readonly MediaImportListener _mediaImportListener;
        /// <summary>
        /// Runs the gather functions built in AddItems; while any of them runs, CanImport is false,
        /// and ResetInteractionState cancels them all.
        /// </summary>
        private readonly CancelableSignallingTaskRunner _gatherRunner;
        private readonly QueryObjection _closeObjection;

        /// <summary>
        /// Set only between StartInteraction and ResetInteractionState; null outside a session.
        /// </summary>
        private LayoutableView _importView;
        /// <summary>
        /// Workspace to put back when a session ends without new media being shown.
        /// </summary>
        private LayoutableView _lastView;
        private bool _interactionStarted;
        private bool _canDragDropToList;
        /// <summary>
        /// Fetched in StartInteraction; the gather function publishes through it, so it must be set
        /// before the runner executes.
        /// </summary>
        private UpdateImportItemsEvent _updateImportItemsEvent;

        /// <summary>
        /// Held from ConfirmImport until ResetInteractionState disposes it.
        /// </summary>
        private IDisposable _uiLock;
        private ImportLimitConfiguration _configuration;
        

        public ImportModel(ILoggerService loggerService, IOwsEventAggregator eventAggregator, IWorkflowManager workflowManager, IPatientManager patientManager, ILayoutManager layoutManager, ImportConfiguration importConfiguration, IImportWorkerInternal importWorker, IUserInputController userInputController, IPatientClosable patientClosable, IOwsCategorizedConfiguration categorizedConfiguration, MediaImportListener mediaImportListener)
        {
            _eventAggregator = eventAggregator;
            _workflowManager = workflowManager;
            _patientManager = patientManager;
            _layoutManager = layoutManager;
            _importConfiguration = importConfiguration;
            _importWorker = importWorker;
            _userInputController = userInputController;
            _patientClosable = patientClosable;
            _categorizedConfiguration = categorizedConfiguration;
            _mediaImportListener = mediaImportListener;
            _interactionStarted = false;
            IsImportRunning = false;
            CanDragDropToList = true;
            // Set here as well, so CancelInteraction before any session still has a workspace to
            // restore.
            _lastView = _layoutManager.CurrentWorkspace;
            _gatherRunner = new CancelableSignallingTaskRunner(_eventAggregator, loggerService);
            _closeObjection = new QueryObjection(string.Empty);
        }

        /// <summary>
        /// False while storage is queued or running, or while any gather task is still pending.
        /// </summary>
        public bool CanImport => !IsImportRunning && !_gatherRunner.HasRunningTasks;

        public bool IsImportRunning { get; private set; }

        public bool ImportDuplicatesDefault { get; private set; }

        public bool DeleteFilesDefault { get; private set; }

        public bool CanDragDropToList
        {
            // The stored flag alone is not enough: a session must have started or the workflow
            // must be enabled. Since StartInteraction disables the workflow, _interactionStarted
            // keeps drops allowed during the session.
            get => _canDragDropToList && (_interactionStarted || _workflowManager.IsWorkflowEnabled);
            set => _canDragDropToList = value;
        }

        /// <summary>
        /// Loaded from station-specific configuration on first access, then cached for the model's
        /// lifetime.
        /// </summary>
        ImportLimitConfiguration IImportModel.Configuration => _configuration ?? (_configuration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>());

        public void CancelItemSelection()
        {
            CancelInteraction();
        }

        public void ConfirmImport(IList<IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplikates)
        {
            // Marked running and UI locked before queueing, so CanImport is already false when the
            // worker later calls EndInteraction with the result.
            IsImportRunning = true;
            _uiLock = _userInputController.LockWithProgress();
            _importWorker.QueueForStorage(itemsToImport, deleteFilesAfterImport, importDuplikates, EndInteraction);
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _closeObjection.AsEnumerable();
        }

        public void OnClosing()
        {
            // DO nothing
        }

        public void OnClosed()
        {
            // DO nothing
        }

        /// <summary>
        /// Each existing file path yields one provider, and a directory contributes only its
        /// top-level files (Directory.GetFiles without a search option). Paths that are neither are
        /// skipped, and if nothing valid remains no session is started.
        /// </summary>
        public void AddItems(IEnumerable<string> importItems, bool? deleteOverride = null)
        {
            var validFiles = new List<IStreamProvider>();
            importItems.ForEach(path =>
            {
                if (File.Exists(path))
                {
                    validFiles.AddRange(BuildStreamProviders(new List<string> {path}));
                }
                else if (Directory.Exists(path))
                {
                    validFiles.AddRange(BuildStreamProviders(Directory.GetFiles(path)));
                }
            });

            if (validFiles.Any())
            {
                AddItems(validFiles, deleteOverride);
            }
        }

        private static void SetFallbackPatient(IPatientManager patientManager, IEnumerable<IMediaImportItem> mediaImportItems)
        {
            // Deferred query, evaluated by the foreach below over the original items.
            var invalidPatientItems = mediaImportItems.Where(mediaImportItem => ValidPatientMissing(patientManager, mediaImportItem));

            foreach (var invalidPatientItem in invalidPatientItems)
            {
                // Only items without an assigned patient and without valid patient info reach
                // here; they all receive the current patient model.
                invalidPatientItem.AssignedPatient = patientManager.CurrentPatientModel;
            }
        }

        private static IEnumerable<IStreamProvider> BuildStreamProviders(IEnumerable<string> files)
        {
            // Existence is checked lazily, as the iterator is enumerated by AddRange in the public
            // AddItems.
            foreach (var file in files.Where(File.Exists))
            {
                yield return new FileStreamProvider(file);
            }
        }

        private static bool ValidPatientMissing(IPatientManager patientManager, IMediaImportItem mediaImportItem)
        {
            // A patient already assigned wins, even if the media's own patient info is invalid.
            if (mediaImportItem.AssignedPatient != null)
            {
                return false;
            }

            // if there is no valid patient info available

            if (!mediaImportItem.MediaInfo.PatientInfo.HasValue)
            {
                return true;
            }

            // Patient info is present, so the item counts as missing a patient only when the
            // patient manager rejects it.
            return !patientManager.IsPatientDataValid(mediaImportItem.MediaInfo.PatientInfo.Value);
        }

        private static IList<string> GetAllImportErrors(IImportResult result)
        {
            // Failed files come first, followed by skipped duplicates; EndInteraction shows this
            // combined list.
            return result.NotImportedFilesDueToImportError.Concat(result.NotImportedDuplicates).ToList();
        }

        private void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride)
        {
            // Runs before the gather so the event and view exist before anything is published.
            // Later calls during the same session only add items.
            StartInteraction(deleteOverride);

            Func<object, IImportResult> function = state =>
            {
                // The runner hands in the cancellation token as the state object. Checking it
                // before and after the gather means a cancelled session publishes nothing.
                var token = (CancellationToken)state;
                token.ThrowIfCancellationRequested();
                var importItems = _importWorker.GatherAllImportItems(streamProviders.ToArray(), false, token);
                token.ThrowIfCancellationRequested();

                SetFallbackPatient(_patientManager, importItems);
                _updateImportItemsEvent.Publish(importItems);
                // The items travel by the event, so the returned result is empty.
                return new ImportResult();
            };
            _gatherRunner.AddAndExecute(function);
        }

        private void StartInteraction(bool? deleteOverride)
        {
            // A running session keeps its defaults; the deleteOverride of later calls is ignored.
            if (_interactionStarted)
            {
                return;
            }

            _lastView = _layoutManager.CurrentWorkspace;
            _updateImportItemsEvent = _eventAggregator.GetEvent<UpdateImportItemsEvent>();
            // An explicit override wins over the configured setting; for example, false disables
            // deletion even if the configuration enables it.
            DeleteFilesDefault = deleteOverride ?? _importConfiguration.DeleteFiles;
            ImportDuplicatesDefault = _importConfiguration.ImportDuplicates;
            _interactionStarted = true;
            _patientClosable.AttachPatientClosingStakeholder(this);
            _workflowManager.DisableWorkflow();

            // The view is created with this model as its IImportModel and registered in the
            // layout.
            _importView = _layoutManager.CreateLayoutableView<IImportView, IImportViewModel, IImportModel>(ContextCategory.Medium, this);
            _importView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            _layoutManager.RegisterView(_importView);
        }

        private void EndInteraction(IImportResult result)
        {
            // Reset comes first so the UI lock is released and the import view removed before a
            // message is shown or media is displayed.
            ResetInteractionState();
            var notImportedWithErrors = GetAllImportErrors(result);

            if (notImportedWithErrors.Any())
            {
                var errorMessageBuilder = new StringBuilder();
                // Lists at most 20 names; with 35 failures, only the first 20 appear in the
                // message.
                foreach (var notImported in notImportedWithErrors.Take(20))
                {
                    errorMessageBuilder.AppendLine(notImported);
                }

                var confirmationMessage = $"{Resources.ImportFailedMessage}:\n{errorMessageBuilder}";
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(confirmationMessage));
            }

            
            // When no media is displayed, as when nothing was imported, the view that was current
            // at the start is registered again.
            var mediaSummaryContainers = _mediaImportListener.GetMediaSummaries(result.ImportedMediaGuids);

            // when no media was imported, layout manager will not create any views
            if (!_mediaImportListener.DisplayNewMedia(mediaSummaryContainers, true, false))
            {
                _layoutManager.TryRegisterView(_lastView);
            }
        }

        private void CancelInteraction()
        {
            // Cancelling restores the remembered workspace unconditionally.
            ResetInteractionState();
            _layoutManager.TryRegisterView(_lastView);
        }

        private void ResetInteractionState()
        {
            _interactionStarted = false;
            IsImportRunning = false;
            // Cancels pending gathers so they cannot publish items into a session that has ended.
            _gatherRunner.CancelAll();
            _patientClosable.DetachPatientClosingStakeholder(this);
            _workflowManager.EnableWorkflow();

            // The null checks let a reset run even when no view or lock exists, for example a
            // cancel before confirmation.
            if (_importView != null)
            {
                _layoutManager.TryUnregisterView(_importView);
                _importView = null;
            }

            if (_uiLock != null)
            {
                _uiLock.Dispose();
                _uiLock = null;
            }
        }
    }
}
