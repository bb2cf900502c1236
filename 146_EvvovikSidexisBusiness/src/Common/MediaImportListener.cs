/*
 * Watches for media import and acquisition events and decides whether, and how, to show the new
 * media in a light box workspace. The constructor subscribes to these events globally, and they
 * are subscribed again for the newly registered patient whenever the patient registration changes;
 * that swap runs through the AsyncSingularExecutor. Local imports are turned into user-selectable
 * summary containers and shown at once. Media from orders sent by another station are filtered to
 * the registered patient and offered through a yes/no dialog on a worker task. While that dialog
 * is open, containers from further events pile up in a shared list guarded by a lock. Showing
 * media always goes through DisplayNewMedia, which narrows them to one patient, caps them by
 * station-specific limits and runs the open-patient workflow.
 */
namespace Evvovik.Sidexis.Business.Common;

using Contracts;
using Contracts.Import;
using Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MediaImportInfo = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents.MediaImportInfo;
using MediaAcquisitionInfo = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents.MediaAcquisitionInfo;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;

public class MediaImportListener : IMediaImportListener
{
    /// <summary>
    /// Guards _isDialogOpen and _containersToDisplay, which HandleNewMediaFromOtherStation reads
    /// and writes from worker tasks.
    /// </summary>
    private readonly object _lock;
    private readonly IMediaSummaryGateway _mediaSummaryGateway;
    private readonly IMediaSummaryContainerBuilder _containerBuilder;
    private readonly VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration _categorizedConfiguration;
    private readonly ILogger _logger;
    private readonly IOrderManager _orderManager;
    private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
    private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
    private readonly IViewsetRepository _viewsetRepository;
    private readonly IDialogService _dialogService;
    private readonly IWorkflowManager _workflowManager;
    private readonly IOwsEventAggregator _eventAggregator;
    private readonly IPatientRegistrationManager _patientRegistrationManager;
    /// <summary>
    /// Holds only the patient-registration-changed subscription, which is never removed.
    /// </summary>
    private readonly OwsWeakEventSubscriptionManager _permanentSubscriptions;
    /// <summary>
    /// Holds the import and acquisition subscriptions; these are all dropped and made again each
    /// time the registered patient changes.
    /// </summary>
    private readonly OwsWeakEventSubscriptionManager _dynamicSubscriptions;
    /// <summary>
    /// Runs the deregister-then-register pair in OnPatientRegistrationChanged, whose delegate
    /// receives a cancellation token from it.
    /// </summary>
    private readonly AsyncSingularExecutor _eventSubscriber = new();
    /// <summary>
    /// Containers waiting to be shown once the user answers the new-media dialog; each container
    /// appears at most once, judged by Info.Guid.
    /// </summary>
    private readonly List<IMediaSummaryContainer> _containersToDisplay = new();

    /// <summary>
    /// True while the new-media dialog is showing, so later events only add to _containersToDisplay
    /// instead of opening a second dialog.
    /// </summary>
    private bool _isDialogOpen;
    
    public MediaImportListener(ILoggerService loggerService, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder containerBuilder, VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration categorizedConfiguration, IOrderManager orderManager, IMediaWorkspaceSelectionStrategies selectionStrategies, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow, IViewsetRepository viewsetRepository, IDialogService dialogService, IWorkflowManager workflowManager, IPatientRegistrationManager patientRegistrationManager, IOwsEventAggregator eventAggregator)
    {
        _logger = loggerService.GetLogger(GetType());
        _mediaSummaryGateway = mediaSummaryGateway;
        _containerBuilder = containerBuilder;
        _categorizedConfiguration = categorizedConfiguration;
        _orderManager = orderManager;
        _selectionStrategies = selectionStrategies;
        _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
        _viewsetRepository = viewsetRepository;
        _dialogService = dialogService;
        _workflowManager = workflowManager;
        _eventAggregator = eventAggregator;
        _lock = new();
        _isDialogOpen = false;
        _patientRegistrationManager = patientRegistrationManager;
        _permanentSubscriptions = new(this, _eventAggregator);
        _dynamicSubscriptions = new(this, _eventAggregator);
        // The registration-change subscription is set up before the startup subscriptions, so
        // later patient changes can rescope the dynamic ones.
        _permanentSubscriptions.Subscribe<PatientRegistrationChangedEvent, PatientRegistrationChangedEventArgs>(OnPatientRegistrationChanged);
        RegisterForStandardEventsOnStartup();
        // The handle is neither stored nor freed, so this instance stays reachable by the garbage
        // collector and its event handlers keep running.
        GCHandle.Alloc(this);
    }
    
    /// <summary>
    /// Calls <see cref="IMediaSummaryGateway"/> and <see cref="IMediaSummaryContainerBuilder"/> to request and build the relevant data for the input given.
    /// Further processes the results, but does not display anything.
    /// </summary>
    /// <param name="importedMediaGuids">The media guids to get the containers for</param>
    public List<IMediaSummaryContainer> GetMediaSummaries(IReadOnlyCollection<Guid> importedMediaGuids)
    {
        // Gathers containers from every tree built from the gateway's summary set for the
        // requested guids.
        var matchingSummaryContainers = new List<IMediaSummaryContainer>();

        foreach (var rawMedia in _containerBuilder.BuildTypedTree(_mediaSummaryGateway.GetSummarySet(importedMediaGuids)))
        {
            // Keeps only containers the user can select that hold at least one imported guid; with
            // imported {A,B}, a container holding {A,C} stays and one holding only {C} is dropped.
            var containers = _containerBuilder.BuildContainer(rawMedia)
                .Where(mediaSummaryContainer => mediaSummaryContainer.IsSelectableByUser())
                .Where(mediaSummaryContainer => mediaSummaryContainer.GetContainingSummaries()
                    .Select(mediaSummary => mediaSummary.Guid)
                    .Intersect(importedMediaGuids)
                    .Any())
                .ToList();
                
            matchingSummaryContainers.AddRange(containers);
        }
        
        // GetViewset puts every single image into its own container, this leads to an image being displayed multiple times. 
        // But some kind of pointer to these images being part of a viewset could be useful. Check if there are viewsets which are part of the imported media guids, 
        // if there are, add another container for viewsets, remove all images part of viewsets from matchingSummaryContainers
        var viewsetContainers = matchingSummaryContainers.OfType<IViewsetContainer>().ToArray();
        // With no viewset among the results, the list is returned as filtered above.
        if (!viewsetContainers.Any()) return matchingSummaryContainers;
        
        // Loads each viewset's metadata and collects the Info.Guid of every container inside it;
        // this makes one repository round trip per viewset.
        var imageGuidsPartsOfViewsets = viewsetContainers
            .Select(viewset => _viewsetRepository.LoadMetadata(viewset.Info.Guid))
            .SelectMany(viewsetDto => _viewsetRepository.GetContainedMediaSummaries(viewsetDto))
            .Select(mediaSummaryContainer => mediaSummaryContainer.Info.Guid)
            .ToList();
        
        // Removes containers whose guid belongs to a viewset; the viewset containers themselves
        // stay unless their own guid appears in that list.
        return matchingSummaryContainers.Where(mediaSummaryContainer => !imageGuidsPartsOfViewsets.Contains(mediaSummaryContainer.Info.Guid)).ToList();
    }

    /// <summary>
    /// Calls the workflow to open the patient and display the given media.
    /// </summary>
    /// <param name="media">Media containers to display in the light box</param>
    /// <param name="waitAndRepeatFlash">if true, executes additional display flash commands after the main work is complete, operated async</param>
    /// <param name="showUserMessageIfFail">upon failure, whether to display a user message</param>
    public bool DisplayNewMedia(IReadOnlyCollection<IMediaSummaryContainer> media, bool waitAndRepeatFlash = false, bool showUserMessageIfFail = false)
    {
        // An empty input returns false without touching the workflow or the registered patient.
        if (!media.Any())
        {
            _logger?.Debug("DisplayNewMedia: Skipping DisplayNewMedia -> no media to display");
            return false;
        }

        // Every media belongs to the same patient -> no patient guid -> this is a temp patient. Use this patient.
        var mediaOfCurrentPatient = media.GroupBy(mediaSummaryContainer => mediaSummaryContainer.Info.PatientGuid).ToList();
        // GroupBy yields distinct keys, so at most one group can match here. With registered
        // patient P and groups P and Q, group P is chosen. With no registered patient, the group
        // with a null patient guid is chosen. If nothing matches, the first group is used.
        var mediaWithSamePatientValueAsCurrentPatient = mediaOfCurrentPatient
                                                            .SingleOrDefault(mediaSummaryContainers =>
                                                            {
                                                                var key = mediaSummaryContainers.Key;
                                                                var guid = _patientRegistrationManager.RegisteredPatient?.Guid;
                                                                if (key.HasValue != guid.HasValue)
                                                                    return false;

                                                                return !key.HasValue || key.GetValueOrDefault() == guid.GetValueOrDefault();
                                                            }) ?? mediaOfCurrentPatient.First();
         
        // Caps volumes, viewsets and other items by the station's import limits; an empty result
        // means nothing is left to show.
        var limitedMedia = LimitMedia(mediaWithSamePatientValueAsCurrentPatient);

        if (!limitedMedia.Any())
        {
            _logger.Debug("DisplayNewMedia: Skipping DisplayNewMedia -> no limitedMedia to display");
            return false;
        }

        // The payload pairs the media with the open-then-catalog selection strategy; if the
        // workflow refuses it, false is returned, and the error message appears only when asked
        // for.
        var displayMediaParameter = new DisplayMediaPayload(limitedMedia, _selectionStrategies.OpenThenCatalog);
        if (!_openPatientAndShowMediaWorkflow.CanExecute(displayMediaParameter))
        {
            _logger.Debug("DisplayNewMedia: _openPatientAndShowMediaWorkflow.CanExecute() failed!");
            if (showUserMessageIfFail)
                _dialogService.ShowUserMessage(ApplicationInfo.Product, WidgetResources.ToolTip_DisabledViewInLightBox, VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon.Error);
            return false;
        }
        
        // patientIsNew compares the registered patient with the first media's patient; no
        // registered patient against a media patient guid G counts as new.
        var patientGuidRegistered = _patientRegistrationManager.RegisteredPatient?.Guid;
        var patientGuidMedia = displayMediaParameter.MediaToDisplay.First()?.Info.PatientGuid;
        var patientIsNew = patientGuidRegistered != patientGuidMedia;
        _logger.Debug($"open workspace for media {displayMediaParameter}");
        // After Execute, the workspace is switched to the media's patient as needed, so
        // patientIsNew must be computed before this call.
        _openPatientAndShowMediaWorkflow.Execute(displayMediaParameter);
        
        // Send a display flash command after the media has been created
        if (patientIsNew && waitAndRepeatFlash)
            ThreadPool.QueueUserWorkItem(_ =>
            {
                displayMediaParameter.WaitFor();
                _eventAggregator.GetEvent<PatientDisplayFlashEvent>().Publish(new PatientDisplayFlashEventArgs());
            });
        
        return true;
    }

    /// <summary>
    /// On startup, registers for the import and acquisition events without a registered patient.
    /// </summary>
    protected virtual void RegisterForStandardEventsOnStartup()
    {
        // Blocks the constructor until the global subscriptions exist; the null patient makes
        // RegisterForNotificationsAndEventsAsync subscribe without a patient filter.
        AsyncExtensions.CallSynchronous<IPatientModel>(RegisterForNotificationsAndEventsAsync, null, default);
    }

    /// <summary>
    /// Subscribes to import and acquisition notifications, for the given patient or globally if no patient is given.
    /// </summary>
    private async Task RegisterForNotificationsAndEventsAsync(IPatientModel patient, CancellationToken cancellationToken = default)
    {
        // Null subscribes to events for all media; otherwise both events are filtered by the
        // patient's guid.
        if (patient == null)
        {
            await _dynamicSubscriptions.SubscribeAsync<MediaImportedEvent, MediaImportInfo>(OnMediaImported, cancellationToken: cancellationToken).ConfigureAwait(false);
            await _dynamicSubscriptions.SubscribeAsync<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnMediaAcquired, cancellationToken: cancellationToken).ConfigureAwait(false);
        }
        else
        {
            await _dynamicSubscriptions.SubscribeAsync<MediaImportedEvent, MediaImportInfo>(OnMediaImported, patient.Guid, cancellationToken: cancellationToken).ConfigureAwait(false);
            await _dynamicSubscriptions.SubscribeAsync<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnMediaAcquired, patient.Guid, cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Removes every dynamic subscription; the registration-change subscription in
    /// _permanentSubscriptions is kept.
    /// </summary>
    private async Task DeRegisterFromNotificationsAndEventsAsync()
    {
        await _dynamicSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
    }
    
    /// <summary>
    /// Checks run in order: media from an order sent by another station go to the dialog path on a
    /// background task, background imports are ignored, and only notifications from another station
    /// are shown directly.
    /// </summary>
    private void OnMediaImported(MediaImportInfo mediaImportInfo)
    {
        _logger.Debug("OnMediaImported called with info " + mediaImportInfo);

        if (mediaImportInfo.OrderWasSentFromOtherStation)
        {
            // Runs off the event thread, because the handler may block on the exclusive workflow
            // and on the modal dialog.
            Task.Run(() => HandleNewMediaFromOtherStation(mediaImportInfo.MediaInfos)).RunObserved();
            return;
        }

        if (mediaImportInfo.WasBackgroundImport)
        {
            _logger.Debug($"HandleNewMedia: Skipping DisplayNewMedia due to WasBackgroundImport == true");
            return;
        }

        if (!mediaImportInfo.NotificationWasSentFromOtherStation)
            return;

        var summaries = GetMediaSummaries(mediaImportInfo.MediaInfos.ToList());
        DisplayNewMedia(summaries);
    }

    /// <summary>
    /// Applies the same decision order as OnMediaImported, but to acquisition-completed events.
    /// </summary>
    private void OnMediaAcquired(MediaAcquisitionInfo mediaImportInfo)
    {
        _logger.Debug("OnMediaAcquired called with info " + mediaImportInfo);

        if (mediaImportInfo.OrderWasSentFromOtherStation)
        {
            Task.Run(() => HandleNewMediaFromOtherStation(mediaImportInfo.MediaInfos)).RunObserved();
            return;
        }

        if (mediaImportInfo.WasBackgroundImport)
        {
            _logger.Debug($"HandleNewMedia: Skipping DisplayNewMedia due to WasBackgroundImport == true");
            return;
        }

        if (!mediaImportInfo.NotificationWasSentFromOtherStation)
            return;

        var summaries = GetMediaSummaries(mediaImportInfo.MediaInfos.ToList());
        DisplayNewMedia(summaries);
    }

    /// <summary>
    /// Every exception is caught and logged, because this runs as a fire-and-forget task.
    /// </summary>
    private void HandleNewMediaFromOtherStation(IList<Guid> mediaInfos)
    {
        try
        {
            // no patient is registered
            if (_patientRegistrationManager.RegisteredPatient == null)
                return;
            
            if (mediaInfos == null)
            {
                _logger.Warn("HandleNewMedia: Skip processing because mediaInfos = null");
                return;
            }

            var show = true;

            // A missing section keeps show true, and so does a value that bool.TryParse rejects:
            // "False" hides the dialog, while "no" still shows it.
            var config = ConfigurationManager.GetSection(@"NewMediaDialog") as NameValueCollection;
            if (config != null)
            {
                if (!bool.TryParse(config["ShowDialog"], out show))
                {
                    show = true;
                }
            }

            if (!show)
            {
                _logger.Debug($"HandleNewMedia: Skipping DisplayNewMedia Dialog due to ShowDialog == false");
                return;
            }

            if (!_workflowManager.IsWorkflowEnabled)
            {
                _logger.Debug($"HandleNewMedia: Skipping DisplayNewMedia Dialog due to IsWorkflowEnabled == false");
                return;
            }

            // The exclusive workflow is entered only to check that no other exclusive workflow is
            // running; it is disposed straight away, so the dialog below runs outside it.
            var workflow = new ExclusiveWorkflow(_eventAggregator);
            var workflowStarted = workflow.TryEnter("Media Import", 4); // 4sec because order import while opening a new patient
            if (!workflowStarted)
            {
                _logger.Debug($"HandleNewMedia: Skipping DisplayNewMedia Dialog due to ExclusiveWorkflow can't be entered");
                return;
            }

            workflow.Dispose();

            // Exclude media of different patients (that have been imported by another user meanwhile).
            var imageSummaryContainers = GetMediaSummaries(mediaInfos.ToList())
                .Where(summaryContainer => summaryContainer.Info.PatientGuid == _patientRegistrationManager.RegisteredPatient.Guid)
                .ToList();

            // Nothing is left after keeping only the registered patient's media, so no dialog
            // appears.
            if (!imageSummaryContainers.Any())
                return;

            // Drops extension containers and X-ray or raster images that belong to a child order.
            var filteredContainersWithoutViewsetImages = FilterContainersWithoutViewsetImages(imageSummaryContainers);
            if (!filteredContainersWithoutViewsetImages.Any())
                return;

            // The first event opens the dialog; events arriving while it is open skip to the merge
            // at the end.
            if (!_isDialogOpen)
            {
                // The Yes option is kept so the dialog's result can be compared with it by
                // reference.
                var option = new Option(VelnoLin.Resources.Properties.BasicResources.Yes, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"));
                var data = new YesNoOptionsDialogData(VelnoLin.Tools.ApplicationInfo.Product, Evvovik.Sidexis.Common.Resources.Properties.Resources.NewMediaPresent,
                    option,
                    new Option(VelnoLin.Resources.Properties.BasicResources.No, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconClose.png")));
                
                // The flag is set and the list filled under the lock before the blocking dialog
                // call, so concurrent handlers see the open dialog and append instead.
                lock (_lock)
                {
                    _isDialogOpen = true;

                    foreach (var filteredContainerWithoutViewsetImages in filteredContainersWithoutViewsetImages)
                    {
                        if (!_containersToDisplay.Any(container => container.Info.Guid == filteredContainerWithoutViewsetImages.Info.Guid))
                        {
                            _containersToDisplay.Add(filteredContainerWithoutViewsetImages);
                        }
                    }
                }

                try
                {
                    // Blocks this worker until the user answers; other handlers may keep adding to
                    // _containersToDisplay meanwhile.
                    var selected = _dialogService.ShowOptionsDialog(data);

                    if (selected == option)
                    {
                        // Shows every container collected so far, including those added while the
                        // dialog was open, and reports a failure to the user.
                        DisplayNewMedia(_containersToDisplay, showUserMessageIfFail: true);
                    }
                }
                finally
                {
                    // Runs even if the dialog or the display throws. Clearing the list also
                    // discards the pending media when the user chose No.
                    lock (_lock)
                    {
                        _isDialogOpen = false;
                        _containersToDisplay.Clear();
                    }
                }
                return;
            }

            // A dialog is already open: merge the new containers into its pending list, skipping
            // guids already present.
            lock (_lock)
            {
                foreach (var filteredContainerWithoutViewsetImages in filteredContainersWithoutViewsetImages)
                {
                    if (!_containersToDisplay.Any(container => container.Info.Guid == filteredContainerWithoutViewsetImages.Info.Guid))
                    {
                        _containersToDisplay.Add(filteredContainerWithoutViewsetImages);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
        }
    }

    /// <summary>
    /// Extension containers are dropped. X-ray 2D scans and raster images are kept only when no
    /// order model is found or the order has no parent. Every other type is kept.
    /// </summary>
    private List<IMediaSummaryContainer> FilterContainersWithoutViewsetImages(List<IMediaSummaryContainer> matchingSummaries)
    {
        var filtered = new List<IMediaSummaryContainer>();
        
        foreach (var mediaSummaryContainer in matchingSummaries)
        {
            // The context root is cast directly to a tree node; a null root leaves
            // mediaSummaryType null, so the container falls through to the last case and is kept.
            var treeNode = (ITreeNode<TypedMediaSummary>)mediaSummaryContainer.ContainerContext.ContextRoot;
            var mediaSummaryType = treeNode?.MediaSummary;

            if (mediaSummaryContainer is IExtensionContainer)
                continue;
            
            if (mediaSummaryType is XRay2DScanMediaSummary)
            {
                // X-ray scans are looked up by the tree node's media guid, while raster images
                // below are looked up by the container's Info.Guid.
                var orderModelOfTheMediaSummary = _orderManager.TryGetOrderModelFromMediaGuid(((ITreeNode<TypedMediaSummary>)mediaSummaryContainer.ContainerContext.ContextRoot).MediaSummary.Guid);
                
                if (orderModelOfTheMediaSummary == null || orderModelOfTheMediaSummary.Parent == null)
                    filtered.Add(mediaSummaryContainer);
                
                continue;
            }

            if (mediaSummaryType is RasterImageMediaSummary)
            {
                var orderModelOfTheMediaSummary = _orderManager.TryGetOrderModelFromMediaGuid(mediaSummaryContainer.Info.Guid);
                
                if (orderModelOfTheMediaSummary == null || orderModelOfTheMediaSummary.Parent == null)
                    filtered.Add(mediaSummaryContainer);
                
                continue;
            }

            filtered.Add(mediaSummaryContainer);
        }

        return filtered;
    }

    /// <summary>
    /// Only cancellation is swallowed here; the executor runs deregistration before registration,
    /// so a patient's events are not received twice. A null Current brings back the global
    /// subscriptions.
    /// </summary>
    private async void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs payload)
    {
        try
        {
            await _eventSubscriber.ExecuteAsync(async x =>
            {
                await DeRegisterFromNotificationsAndEventsAsync().ConfigureAwait(false);
                await RegisterForNotificationsAndEventsAsync(payload.Current, x).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// The counters are local to each call and are captured by LimitItem, so Where keeps the first
    /// items of each kind in list order.
    /// </summary>
    private List<IMediaSummaryContainer> LimitMedia(IEnumerable<IMediaSummaryContainer> list)
    {
        var importLimitConfiguration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>();
        var volumeCount = 0;
        var viewsetCount = 0;
        var otherCount = 0;

        bool LimitItem(IMediaSummaryContainer mediaSummaryContainer)
        {
            if (mediaSummaryContainer is IVolumeContainer)
                return ++volumeCount <= importLimitConfiguration.MaxVolumeItemsCount;

            if (mediaSummaryContainer is IViewsetContainer)
                return ++viewsetCount <= 1;

            return ++otherCount <= importLimitConfiguration.MaxNonVolumeItemsCount;
        }
        
        // ToList enumerates the list once; enumerating the lazy result again would keep
        // incrementing the same counters.
        return list.Where(LimitItem).ToList();
    }
}
