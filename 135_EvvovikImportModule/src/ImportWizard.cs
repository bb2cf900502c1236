/*
 * Runs the import of files dropped onto the application or placed in a temporary import folder.
 * HandleFileImport and AddItems gather import items on a pool thread, then switch to the UI thread
 * and open either a patient selection screen (when no patient is registered) or the import item
 * chooser. ConfirmPatientSelection hands the held items on to the chooser, and ConfirmImport
 * queues the chosen items for storage. EndInteraction then reports failed or duplicate files and
 * opens the newly imported media, or falls back to the workflow step saved at the start. The
 * screens, their view models, the saved workflow step and the storage lock all live in instance
 * fields that these steps pass between them.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Resources;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using Evvovik.ImportModule.Helper;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.MediaImExport.FileImport;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Import;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using TempImportFilesAvailableEvent = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents.TempImportFilesAvailableEvent;
using TempImportPath = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents.TempImportPath;
using IMediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer;
using IVolumeContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer;
using IViewsetContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IViewsetContainer;
using ImportInfos = VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Holds at most one patient selection screen and one item chooser at a time in its fields, and
    /// owns an event subscription that Dispose releases.
    /// </summary>
    public class ImportWizard : IDisposable
    {
        private readonly IPatientManager _patientManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUserInputController _userInputController;
        private readonly IImportWorker _importWorker;
        private readonly IThirdPartyImporter _thirdPartyImporter;
        private readonly IStlToCadCamCaseImporter _stlCadCamCaseImporter;
        /// <summary>
        /// Maps the guids of stored media to summary containers, so that DisplayNewMedia can decide
        /// which of them to open.
        /// </summary>
        private readonly MediaImportListener _mediaImportListener;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        /// <summary>
        /// Opens the registered patient and shows the given media once storage has finished.
        /// </summary>
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;

        /// <summary>
        /// Set to null in Dispose, so a second Dispose call does not unsubscribe again.
        /// </summary>
        private IOwsSubscriptionToken _tempImportFilesAvailableEventSusbcription;

        /// <summary>
        /// Set in ConfirmImport and released in EndInteraction, so it spans the asynchronous
        /// storage; the gathering phases keep their locks in local variables instead.
        /// </summary>
        private IDisposable _uiLock;
        /// <summary>
        /// Captured in HandleFileImport and cleared by RestoreOriginalWorkflow; AddItems does not
        /// capture it, so a restore after AddItems alone falls through to the Home step.
        /// </summary>
        private IWorkflowStep _preservedWorkflowStep;
        private LayoutableView _patientSelectionScreen;
        /// <summary>
        /// A non-null value means the item chooser is open; see ItemInteractionStarted.
        /// </summary>
        private LayoutableView _importView;
        private PatientSelectionScreenViewModel _patientSelectionScreenViewModel;
        private ImportViewModel _importViewModel;

        /// <summary>
        /// Called on each opening of a screen, so every screen gets a fresh view model.
        /// </summary>
        private readonly Func<PatientSelectionScreenViewModel> _patientSelectionScreenViewModelFactory;
        private readonly Func<ImportViewModel> _importViewModelFactory;
        private readonly IHelpManager _helpManager;

        public ImportWizard(
            IOwsContainer container,
            Func<PatientSelectionScreenViewModel> patientSelectionScreenViewModelFactory,
            Func<ImportViewModel> importViewModelFactory,
            IOwsEventAggregator eventAggregator,
            IWorkflowManager workflowManager,
            IPatientManager patientManager,
            IPatientRegistrationManager patientRegistrationManager,
            ILayoutManager layoutManager,
            IImportWorker importWorker,
            IUserInputController userInputController,
            MediaImportListener mediaImportListener,
            ILoggerService loggerService,
            IOwsCategorizedConfiguration categorizedConfiguration,
            IHelpManager helpManager,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
        {
            _patientSelectionScreenViewModelFactory = patientSelectionScreenViewModelFactory;
            _importViewModelFactory = importViewModelFactory;
            _helpManager = helpManager;
            _eventAggregator = eventAggregator;
            _workflowManager = workflowManager;
            _patientManager = patientManager;
            _patientRegistrationManager = patientRegistrationManager;
            _layoutManager = layoutManager;
            _importWorker = importWorker;
            _userInputController = userInputController;
            _mediaImportListener = mediaImportListener;

            // Resolved unconditionally, unlike the optional third-party importer, because every
            // STL drop goes through it.
            _stlCadCamCaseImporter = container.Resolve<IStlToCadCamCaseImporter>();

            // The third-party importer is optional and stays null when not registered;
            // HandleFileImport then skips third-party gathering.
            if (container.IsTypeRegistered<IThirdPartyImporter>())
            {
                _thirdPartyImporter = container.Resolve<IThirdPartyImporter>();
            }

            _logger = loggerService.GetLogger(typeof(ImportWizard));
            // Routes files that appear in the temporary import folder into the same
            // HandleFileImport path that drag and drop uses.
            _tempImportFilesAvailableEventSusbcription = _eventAggregator
                .GetEvent<TempImportFilesAvailableEvent>()
                .Subscribe(OnTempImportFilesAvailable);

            _categorizedConfiguration = categorizedConfiguration;
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
        }

        public void Dispose()
        {
            if (_tempImportFilesAvailableEventSusbcription != null)
            {
                _eventAggregator.GetEvent<TempImportFilesAvailableEvent>().Unsubscribe(_tempImportFilesAvailableEventSusbcription);
                _tempImportFilesAvailableEventSusbcription = null;
            }
        }

        /// <summary>
        /// Ignores a null payload, an empty path and a folder that no longer exists;
        /// Directory.GetFiles lists only the folder's top-level files.
        /// </summary>
        private void OnTempImportFilesAvailable(TempImportPath importPath)
        {
            string path = importPath != null ? importPath.TempFilePath : null;

            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                var content = Directory.GetFiles(path).ToList();
                HandleFileImport(content);
            }
        }

        /// <summary>
        /// The wizard disables the workflow while its screens are shown, so a disabled workflow
        /// still allows drops when the chooser is open, letting more files be added to it, but
        /// refuses them while only the patient selection screen is up.
        /// </summary>
        internal bool CanDragDropToList
        {
            get
            {
                if (!_workflowManager.IsWorkflowEnabled && !ItemInteractionStarted)
                {
                    return false;
                }

                if (_userInputController.IsUiLocked())
                {
                    return false;
                }

                return !ExclusiveWorkflow.IsLocked;
            }
        }

        private bool ItemInteractionStarted
        {
            get
            {
                return _importView != null;
            }
        }

        /// <summary>
        /// Re-enables the workflow and then moves to the step type that matched the saved step, if
        /// the manager allows it; if it does not, the current step is kept. A null or unlisted
        /// saved step goes to Home.
        /// </summary>
        internal void RestoreOriginalWorkflow()
        {
            _workflowManager.EnableWorkflow();

            if (_preservedWorkflowStep is PatientRegistrationWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
                    // The registration step is not re-entered: the wizard returns Home and clears
                    // the registered patient instead.
                    _patientRegistrationManager.RegisterPatient(null);
                }
            }
            else if (_preservedWorkflowStep is DeviceSelectionWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
                }
            }
            else if (_preservedWorkflowStep is MediaSelectionWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<MediaSelectionWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
                }
            }
            else if (_preservedWorkflowStep is HomeWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
                }
            }
            else if (_preservedWorkflowStep is OutputOverviewWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
                }
            }
            else if (_preservedWorkflowStep is ExaminationWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                }
            }
            else if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
            }

            // Cleared so that a later restore without a fresh capture takes the Home fallback.
            _preservedWorkflowStep = null;
        }

        /// <summary>
        /// combinedFileFilters is an open-file-dialog style filter; null or empty imports
        /// everything. The UI lock is taken on the calling thread and released by the worker only
        /// after the synchronous dispatcher call has returned, so the input stays locked until the
        /// screens are updated.
        /// </summary>
        internal void HandleFileImport(IList<string> originalPaths, string combinedFileFilters = null)
        {
            var flattenedbFiles = Helper.FileImportHelper.FlattenDirectories(originalPaths);
            // Saved before any wizard screen disables the workflow, so that a cancel can return to
            // where the user was.
            _preservedWorkflowStep = _workflowManager.ActiveWorkflowStep;
            // Splits the files by a case-insensitive ".stl" suffix: "jaw.STL" goes to the true
            // group and "scan.dcm" to the false group.
            var filesByIsStl = flattenedbFiles.ToLookup(fileName => fileName.EndsWith(".stl", StringComparison.InvariantCultureIgnoreCase));
            var uiLock = _userInputController.LockWithProgress();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                // The filter applies only to non-STL files; STL files skip it and all go to
                // GetCadCam.
                var filteredFiles = GetFilteredFiles(filesByIsStl[false], combinedFileFilters).ToArray();

                IEnumerable<IMediaImportItem> thirdPartyItems = Enumerable.Empty<IMediaImportItem>();
                IEnumerable<string> allFiles = filteredFiles;
                if (_thirdPartyImporter != null)
                {
                    // The out list replaces the filtered files for all later steps, so the
                    // importer decides which files remain. Its items are marked self-contained.
                    thirdPartyItems = _thirdPartyImporter.GatherThirdPartyVolumes(filteredFiles, false, out var gatheredFiles)
                                                         .Select(mediaInfo =>
                                                          {
                                                              var mediaImportItem = new MediaImportItemSlim(mediaInfo);
                                                              mediaImportItem.IsSelfContained = true;
                                                              return mediaImportItem;
                                                          })
                                                         .Cast<IMediaImportItem>();
                    allFiles = gatheredFiles;
                }
                var filesBySupported = allFiles.ToLookup(path => Helper.FileImportHelper.HasSupportedFileType(path, originalPaths));
                // Unsupported files become fail items only when their exact path was among the
                // dropped paths, so unsupported files found inside a dropped folder are left out
                // without a message.
                var failItems = filesBySupported[false].Where(originalPaths.Contains).Select(CreateFailItem);
                var streamProviders = filesBySupported[true].BuildStreamProviders();
                var regularItems = _importWorker.GatherAllImportItems(streamProviders.ToArray(), true, CancellationToken.None);
                // Collects the file path of every regular item and of all its children, and stores
                // them in a list once so that the filter below does not enumerate them again.
                var regularPaths = regularItems.Select(item => item.MediaInfo)
                                               .SelectMany(ImportContractsChecker.GetSelfAndAllChildren)
                                               .Select(info => info.Filepath)
                                               .ToList();
                // Drops a third-party item whose file the regular importer already covers, so the
                // same file is not listed twice.
                var remainingThirdPartyItems = thirdPartyItems.Where(it => !regularPaths.Contains(it.MediaInfo.Filepath));
                // All STL files together form a single CAD/CAM item, not one item per file.
                var cadCams = GetCadCam(filesByIsStl[true].ToArray());

                // The list keeps this order: regular items, remaining third-party items, fail
                // items, then the CAD/CAM item.
                var allItems = regularItems
                    .Concat(remainingThirdPartyItems)
                    .Concat(failItems)
                    .Concat(cadCams)
                    .ToList();

                // With nothing at all gathered, one fail item names every dropped path joined by
                // ", ", so the user still sees what was rejected.
                if (!allItems.Any())
                {
                    string pathsDropped = string.Join(", ", originalPaths);
                    allItems.Add(CreateFailItem(pathsDropped));
                }

                // Invoke blocks until the delegate has run, so the views are built on the UI
                // thread before the lock below is released.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Without a registered patient the items wait in the patient selection view
                    // model; ConfirmPatientSelection opens the chooser later.
                    if (_patientRegistrationManager.RegisteredPatient == null)
                    {
                        StartPatientSelection(allItems);
                        return;
                    }

                    // An open chooser is reused and receives the new items instead of a second
                    // view being opened.
                    if (!ItemInteractionStarted)
                    {
                        StartItemChooser();
                    }

                    _importViewModel?.UpdateImportItems(allItems);
                });

                uiLock.Dispose();
            });
        }

        /// <summary>
        /// Example: "*.dcm; *.png" loses its spaces and asterisks to become ".dcm;.png" and is
        /// split into ".dcm" and ".png".
        /// </summary>
        private static IEnumerable<string> GetFilteredFiles(IEnumerable<string> filepaths, string combinedFileFilters)
        {
            if (string.IsNullOrEmpty(combinedFileFilters))
            {
                return filepaths;
            }

            var singleFilters = combinedFileFilters.Replace(" ", "").Replace("*", "").Split(new char[] { ';' });
            return filepaths.Where(filepath => PassesFilefilter(filepath, singleFilters));
        }

        /// <summary>
        /// A file without an extension passes only when ".dcm" is among the filters; otherwise a
        /// filter must equal the file's extension or its whole file name, ignoring case, so
        /// "scan.PNG" passes ".png".
        /// </summary>
        private static bool PassesFilefilter(string filepath, IEnumerable<string> selectedExtensions)
        {
            if (!Path.HasExtension(filepath))
            {
                return selectedExtensions.Any(x => x.Equals(".dcm", StringComparison.InvariantCultureIgnoreCase));
            }

            return selectedExtensions.Any(x => x.Equals(Path.GetExtension(filepath), StringComparison.InvariantCultureIgnoreCase)
                                                                   || x.Equals(Path.GetFileName(filepath), StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Wraps the path in a failed media info with a fixed message, so that rejected files still
        /// appear as entries in the lists.
        /// </summary>
        private MediaImportItemSlim CreateFailItem(string filepath)
        {
            return new MediaImportItemSlim(ImportInfos.MediaInfo.Fail("No importable media found", filepath));
        }

        /// <summary>
        /// A null or empty collection yields an empty array; otherwise every path goes into one
        /// container, wrapped as a single self-contained item.
        /// </summary>
        private MediaImportItemSlim[] GetCadCam(IReadOnlyCollection<string> stlFilePaths)
        {
            if (stlFilePaths != null && stlFilePaths.Count > 0)
            {
                var info = _stlCadCamCaseImporter.CreateContainerFromSingleFiles(stlFilePaths.ToArray());

                var imp = new MediaImportItemSlim(info);
                imp.IsSelfContained = true;
                return new[]
                {
                    imp
                };
            }
            return new MediaImportItemSlim[0];
        }

        /// <summary>
        /// Takes stream providers that are already built, so there is no filtering, third-party
        /// gathering, STL handling or fail item, and an empty result is passed on as it is. The
        /// workflow step is not saved here.
        /// </summary>
        internal void AddItems(IEnumerable<IStreamProvider> streamProviders)
        {
            var uiLock = _userInputController.LockWithProgress();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                var regularItems = _importWorker.GatherAllImportItems(streamProviders.ToArray(), true, CancellationToken.None);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_patientRegistrationManager.RegisteredPatient != null)
                    {
                        if (!ItemInteractionStarted)
                        {
                            StartItemChooser();
                        }

                        var importViewModel = _importViewModel;
                        importViewModel?.UpdateImportItems(regularItems.ToList());

                    }
                    else
                    {
                        StartPatientSelection(regularItems);
                    }
                });

                uiLock.Dispose();
            });
        }

        /// <summary>
        /// Disables the workflow so the user stays on this screen, and passes the wizard to the
        /// view model so that it can call back with a confirm or a cancel.
        /// </summary>
        private void StartPatientSelection(IEnumerable<IMediaImportItem> mediaImportItems)
        {
            _workflowManager.DisableWorkflow();

            _patientSelectionScreenViewModel = _patientSelectionScreenViewModelFactory();
            _patientSelectionScreenViewModel.Initialize(this, mediaImportItems);
            _patientSelectionScreen = new LayoutableView(
                new PatientSelectionScreen(_patientSelectionScreenViewModel),
                ContextCategory.All);
            _patientSelectionScreen.RegisterContextHelp(
                Help.HelpFilename,
                string.Empty,
                string.Empty,
                Help.OnlineHelpUrl);
            _layoutManager.TryRegisterView(_patientSelectionScreen);
        }

        /// <summary>
        /// Closes the screen and returns the user to the saved workflow step.
        /// </summary>
        internal void CancelPatientSelection()
        {
            ClosePatientSelectionScreen();
            RestoreOriginalWorkflow();
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. The items are read before the screen is closed
        /// because closing sets the view model field to null. A deleted patient is undeleted first,
        /// and the returned model is the one registered. The workflow is not re-enabled in between,
        /// because StartItemChooser disables it again.
        /// </summary>
        internal void ConfirmPatientSelection(IPatientModel selectedPatient)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var processedItems = _patientSelectionScreenViewModel.ProcessedItems;
                ClosePatientSelectionScreen();

                if (selectedPatient.IsDeleted)
                {
                    selectedPatient = _patientManager.UndeletePatient(selectedPatient);
                }

                _patientRegistrationManager.RegisterPatient(selectedPatient);
                StartItemChooser();
                _importViewModel?.UpdateImportItems(processedItems);
            });
        }

        /// <summary>
        /// Unregisters the view before dropping the references; it leaves the workflow disabled,
        /// unlike CloseItemChooser.
        /// </summary>
        private void ClosePatientSelectionScreen()
        {
            _layoutManager.TryUnregisterView(_patientSelectionScreen);
            _patientSelectionScreen = null;
            _patientSelectionScreenViewModel = null;
        }

        /// <summary>
        /// Setting _importView makes ItemInteractionStarted true, so later drops are added to this
        /// chooser.
        /// </summary>
        private void StartItemChooser()
        {
            _workflowManager.DisableWorkflow();

            _importViewModel = _importViewModelFactory();
            _importViewModel.SetParent(this);

            _importView = new LayoutableView(
                new ImportView(_importViewModel),
                ContextCategory.All,
                _helpManager);
            _importView.RegisterContextHelp(Help.HelpFilename, Resources.Properties.Resources.HelpTitle, string.Empty, Help.OnlineHelpUrl);
            _layoutManager.TryRegisterView(_importView);
        }

        /// <summary>
        /// Re-enables the workflow and clears the view, which makes ItemInteractionStarted false
        /// again.
        /// </summary>
        private void CloseItemChooser()
        {
            _workflowManager.EnableWorkflow();

            _layoutManager.TryUnregisterView(_importView);
            _importView = null;
            _importViewModel = null;
        }

        internal void CancelItemChooser()
        {
            CloseItemChooser();
            RestoreOriginalWorkflow();
        }

        /// <summary>
        /// The chooser is closed before storage starts, and the lock is kept in a field because
        /// EndInteraction, the completion callback, must release it. Each item gets the patient
        /// that is currently registered.
        /// </summary>
        internal void ConfirmImport(IList<IMediaImportItem> itemsToImport)
        {
            CloseItemChooser();
            _uiLock = _userInputController.LockWithProgress();

            foreach (var mediaImportItems in itemsToImport)
            {
                mediaImportItems.AssignedPatient = _patientRegistrationManager?.RegisteredPatient;
            }

            _importWorker.QueueForStorage(itemsToImport, false, false, EndInteraction);
        }

        /// <summary>
        /// Lists import errors and then duplicates, but shows at most the first 20 paths, one per
        /// line: with 35 failures the message has 20 lines. When no media can be displayed, the
        /// saved workflow step is restored; otherwise the display workflow takes over the
        /// navigation.
        /// </summary>
        private void EndInteraction(IImportResult result)
        {
            _uiLock.Dispose();
            _uiLock = null;

            // Despite its name, this holds the file paths themselves, not a count.
            var notImportedFilesCount = result.NotImportedFilesDueToImportError.Concat(result.NotImportedDuplicates).ToList();

            if (notImportedFilesCount.Any())
            {
                var sb = new StringBuilder();

                foreach (var path in notImportedFilesCount.Take(20))
                {
                    sb.AppendLine(path);
                }

                var notifMsg = $"{Evvovik.ImportModule.Resources.Properties.Resources.ImportFailedMessage}:\n{sb}";
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(notifMsg));
            }

            if (!DisplayNewMedia(result))
            {
                RestoreOriginalWorkflow();
            }
        }

        /// <summary>
        /// Returns true only when the display workflow actually ran; no imported media or a refused
        /// CanExecute returns false.
        /// </summary>
        private bool DisplayNewMedia(IImportResult importResult)
        {
            _logger.Info("Trying to display imported media");

            var allMediaInfosByImport = _mediaImportListener.GetMediaSummaries(importResult.ImportedMediaGuids);

            if (allMediaInfosByImport.Any())
            {
                var mediaInfos = LimitMedia(allMediaInfosByImport);

                // This query is lazy and runs again for each Contains call in the loop below.
                var notDisplayedGuids = allMediaInfosByImport
                    .Except(mediaInfos)
                    .SelectMany(container => container.GetContainingSummaries())
                    .Select(summary => summary.Guid);

                // Media whose containers were cut off by LimitMedia get their preview image
                // created or refreshed here, since they are not opened.
                foreach (var media in importResult.ImportedMedia)
                {
                    if (notDisplayedGuids.Contains(media.Guid))
                    {
                        media.CreateOrRefreshPreviewImage();
                    }
                }

                DisplayMediaPayload displayPayload = new DisplayMediaPayload(mediaInfos, null);

                if (_openPatientAndShowMediaWorkflow.CanExecute(displayPayload))
                {
                    _logger.Debug($"open workspace for media {displayPayload}");
                    _openPatientAndShowMediaWorkflow.Execute(displayPayload);
                    return true;
                }

                _logger.Debug("DisplayNewMedia: _openPatientAndShowMediaWorkflow.CanExecute() failed!");
                return false;
            }

            _logger.Debug("DisplayNewMedia: Skipping DisplayNewMedia -> no media to display");

            return false;
        }

        /// <summary>
        /// Groups the containers by kind and keeps up to MaxVolumeItemsCount volumes, one viewset
        /// and up to MaxNonVolumeItemsCount others, in that order and in input order within each
        /// group. Example: 5 volumes, 2 viewsets and 3 others with limits of 2 and 10 give 2 + 1 +
        /// 3 = 6 containers.
        /// </summary>
        private List<IMediaSummaryContainer> LimitMedia(IEnumerable<IMediaSummaryContainer> mediaToFilter)
        {
            var importLimits = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>();
            var limitedmedia = mediaToFilter.ToLookup(GetMediaLimit);
            var limitedvolumes = limitedmedia[MediaLimits.Volumes].Take(importLimits.MaxVolumeItemsCount);
            var limitedviewsets = limitedmedia[MediaLimits.Viewsets].Take(1);
            var limitedother = limitedmedia[MediaLimits.Other].Take(importLimits.MaxNonVolumeItemsCount);

            return limitedvolumes.Concat(limitedviewsets).Concat(limitedother).ToList();
        }

        enum MediaLimits
        {
            Volumes, Viewsets, Other
        }

        /// <summary>
        /// The volume check runs first, so a container that is both a volume and a viewset counts
        /// as a volume.
        /// </summary>
        private MediaLimits GetMediaLimit(IMediaSummaryContainer media)
        {
            if (media is IVolumeContainer)
                return MediaLimits.Volumes;
            if (media is IViewsetContainer)
                return MediaLimits.Viewsets;
            return MediaLimits.Other;
        }
    }
}
