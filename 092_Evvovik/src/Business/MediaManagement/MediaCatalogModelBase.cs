/*
 * Keeps a locked list of media summaries for the registered patient and hands selected media to
 * the open-patient-and-show-media workflow. Workspace changes arrive on a background thread
 * through OnViewActivated. Entering a media selection, examination or display workflow step loads
 * the items if the list is empty and subscribes to patient registration and patient-related
 * events. Leaving such a step clears the list and drops those subscriptions. Patient registration
 * changes then re-subscribe and reload the list for the new patient, or only unsubscribe when the
 * patient becomes null.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Tools;
using Evvovik.MediaManagement.Resources;
using Evvovik.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Contracts;
using MediaFilter = VelnoLin.Business.MediaManagement.MediaFilter;

namespace Evvovik.Business.MediaManagement;

/// <summary>
///     Common base class for types that provide lists of media summaries and show them in some way.
/// </summary>
public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
{
    private readonly IMediaManager _mediaManager;
    private readonly IMediaSummaryGateway _mediaSummaryGateway;
    private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
    private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
    private readonly Func<IProgressSequence> _getLoadMediaProgressSequence;
    private readonly IWorkflowManager _workflowManager;
    private OwsWeakEventSubscriptionManager _globalEventSubscriptions;
    private OwsWeakEventSubscriptionManager _patientRelatedEventSubscriptions;
    /// <summary>
    /// Single-slot semaphore with one holder at a time, which Dispose(bool) acquires.
    /// </summary>
    private readonly SemaphoreSlim _eventregistrationSemaphore = new(1, 1);
    private readonly List<IMediaSummary> _mediaGuidList = new();
    /// <summary>
    /// Guards every read and write of _mediaGuidList, because OnViewActivated runs on a background
    /// thread while callers may read the list from elsewhere.
    /// </summary>
    private object _mediaGuidListLock = new();
    private ILogger _logger;
    /// <summary>
    /// Starts true, so the first activation in a valid workflow step counts as a transition and
    /// registers for events. It flips on each transition in or out of a valid step, so
    /// subscriptions are added or removed once per transition, not on every workspace change.
    /// </summary>
    private bool _isValidWorkflowStepLost = true;
    private readonly IPatientRegistrationManager _patientRegistrationManager;
    private readonly IPatientManager _patientManager;
    protected readonly IOwsEventAggregator _eventAggregator;

    public abstract void DisplayMedia(IEnumerable<IMediaSummaryContainer> media);

    public abstract bool CanDisplayMedia();

    protected MediaCatalogModelBase(IPatientRegistrationManager patientRegistrationManager,
        IPatientManager patientManager,
        IMediaManager mediaManager,
        IMediaSummaryGateway mediaSummaryGateway,
        IOwsEventAggregator eventAggregator,
        IMediaWorkspaceSelectionStrategies selectionStrategies,
        OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
        ILoggerService loggerService,
        Func<IProgressSequence> getLoadMediaProgressSequence,
        IWorkflowManager workflowManager)
    {
        _patientRegistrationManager = patientRegistrationManager;
        _patientManager = patientManager;
        _eventAggregator = eventAggregator;
        _mediaManager = mediaManager;
        _mediaSummaryGateway = mediaSummaryGateway;
        _selectionStrategies = selectionStrategies;
        _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
        _getLoadMediaProgressSequence = getLoadMediaProgressSequence;
        _workflowManager = workflowManager;

        // The logger is named after the runtime type, so each derived catalog logs under its own
        // class name.
        _logger = loggerService.GetLogger(GetType().Name);

        // Two separate subscription managers are created, one for global events and one for
        // patient-related events, both tied to this instance and the shared aggregator.
        _globalEventSubscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);
        _patientRelatedEventSubscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);
        // The handler is delivered on a background thread, which is why the list is accessed only
        // under _mediaGuidListLock.
        _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>()
            .Subscribe(OnViewActivated, OwsThreadOption.BackgroundThread);

        // This subscribes to a static event on MediaFilter.
        MediaFilter.ShowDeletedDataChanged += OnShowDeletedDataChanged;
    }

    public int MediaSummaryCount
    {
        get
        {
            lock (_mediaGuidListLock)
            {
                return _mediaGuidList.Count;
            }
        }
    }

    /// <summary>
    /// Returns a copy made under the lock, so callers can enumerate it while the underlying list
    /// changes.
    /// </summary>
    public IReadOnlyCollection<IMediaSummary> MediaGuidList
    {
        get
        {
            lock (_mediaGuidListLock)
            {
                return _mediaGuidList.ToList();
            }
        }
    }

    public event EventHandler<NotifyListChangedEventArgs<IMediaSummary>> MediaGuidListChanged;

    protected void RaiseNotifyListChanged(NotifyListChangedAction action, IEnumerable<IMediaSummary> addedItems, IEnumerable<IMediaSummary> removedItems)
    {
        // Handlers run synchronously on the caller's thread, and in ClearMediaSummarySet and
        // OnViewActivated they run while the list lock is still held.
        MediaGuidListChanged?.Invoke(this, new NotifyListChangedEventArgs<IMediaSummary>(action, addedItems, removedItems));
    }

    internal IPatientModel CurrentPatient => _patientRegistrationManager.RegisteredPatient;

    /// <summary>
    /// Does nothing when no patient is registered. Otherwise it rebuilds the list from that
    /// patient's Guid.
    /// </summary>
    public void TryUpdateItems()
    {
        if (_patientRegistrationManager.RegisteredPatient == null)
            return;

        ResetMediaGuids(_patientRegistrationManager.RegisteredPatient.Guid);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Loads the patient, then registers it with the registration manager. CurrentPatient and
    /// TryUpdateItems read that manager's RegisteredPatient.
    /// </summary>
    internal IPatientModel OpenPatient(Guid patientGuid)
    {
        var patient = _patientManager.GetPatient(patientGuid, true);

        _patientRegistrationManager.RegisterPatient(patient);
        return patient;
    }

    /// <summary>
    ///     Return the media model for the guid provided.
    /// </summary>
    internal IMediaBaseModel LoadMediaModel(Guid guid) =>
        _mediaManager.GetMediaModel<IMediaBaseModel>(guid);

    internal bool CheckMediumExists(int mediaId) => _mediaManager.DoesMediumExist(mediaId);

    /// <summary>
    /// Raises Clear only when the list actually had items, so clearing an empty list stays silent.
    /// </summary>
    protected void ClearMediaSummarySet()
    {
        lock (_mediaGuidListLock)
        {
            if (_mediaGuidList.Count > 0)
            {
                _mediaGuidList.Clear();
                RaiseNotifyListChanged(NotifyListChangedAction.Clear, null, null);
            }
        }
    }

    protected virtual void OnViewActivated(LayoutableView obj)
    {
        // Media selection, examination and media display steps all count as valid. Any other
        // active step is treated as leaving the media views.
        if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep or ExaminationWorkflowStep or DisplayMediaWorkflowStep)
        {
            // The view is already active in a valid step, so the subscriptions are in place and
            // nothing more is needed.
            if (!_isValidWorkflowStepLost)
                return;

            _isValidWorkflowStepLost = false;

            // Reloads only when the list is empty, so switching between two valid steps keeps the
            // loaded items.
            if (MediaGuidList.Count == 0)
                TryUpdateItems();

            RegisterForGlobalNotificationsAndEventsAsync();
            _logger.Info("OnViewActivated - RegisterForPatientRelatedNotificationsAndEventsAsync");
            RegisterForPatientRelatedNotificationsAndEventsAsync(_patientRegistrationManager.RegisteredPatient);
            return;
        }

        // The valid step was already left earlier, so the list is already cleared and the
        // subscriptions already removed.
        if (_isValidWorkflowStepLost)
            return;

        _isValidWorkflowStepLost = true;

        // Unlike ClearMediaSummarySet, this raises Clear even when the list is already empty.
        lock (_mediaGuidListLock)
        {
            _mediaGuidList.Clear();
            RaiseNotifyListChanged(NotifyListChangedAction.Clear, null, null);
        }

        DeregisterFromGlobalNotificationsAndEventsAsync();
        _logger.Info("OnViewActivated - DeregisterFromPatientRelatedNotificationsAndEventsAsync");
        DeregisterFromPatientRelatedNotificationsAndEventsAsync();
    }

    /// <summary>
    /// Waits for the event-registration semaphore. Because the method is async void, Dispose()
    /// returns without waiting for it.
    /// </summary>
    protected virtual async void Dispose(bool disposing)
    {
        await _eventregistrationSemaphore.WaitAsync();
    }

    protected void DoDisplayMedia(IEnumerable<IMediaSummaryContainer> selectedMediaContainers, IMediaWorkspaceSelectionStrategy mediaWorkspaceSelectionStrategy = null)
    {
        // Falls back to the open-then-catalog selection strategy when the caller passes none.
        mediaWorkspaceSelectionStrategy ??= _selectionStrategies.OpenThenCatalog;

        var payload = new DisplayMediaPayload(selectedMediaContainers,
            mediaWorkspaceSelectionStrategy);

        // If the workflow reports it cannot run this payload, the call does nothing and reports
        // nothing.
        if (_openPatientAndShowMediaWorkflow.CanExecute(payload))
            _openPatientAndShowMediaWorkflow.Execute(payload);
    }

    /// <summary>
    /// Returns false when the guid is null or no patient is registered. For example, with
    /// registered patient Guid A, passing A gives true, while passing B or null gives false.
    /// </summary>
    private bool IsCurrentPatientAffected(Guid? updatedPatientGuid) =>
        updatedPatientGuid.HasValue && _patientRegistrationManager.RegisteredPatient != null && _patientRegistrationManager.RegisteredPatient.Guid == updatedPatientGuid;

    /// <summary>
    /// The handler is attached inside a started task and the method is async void, so callers
    /// continue before the subscription exists. Each call adds the handler again, which is why
    /// OnViewActivated calls it only on a transition into a valid step.
    /// </summary>
    private async void RegisterForGlobalNotificationsAndEventsAsync() =>
        await Task.Factory.StartNew(() =>
        {
            _patientRegistrationManager.PatientRegistrationChanged += OnPatientRegistrationChanged;
        });

    private void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs args)
    {
        // It is important that MediaGuidList is cleared on patient closing, never if the current
        // patient changes to null. Otherwise the media items are removed in the middle of closing
        // the previous patient. In this case, the workspace sets the current patient (and thus the
        // media model is informed via the pattient registration event) first and clears its
        // content, the patient registration event is fired after that and the MediaBaseModel in
        // turn clears its own -but the registered workspace works no longer on the current patient,
        // and causes a fault.
        // The media content will be cleared, when a new patient registered.

        if (args.Current != null)
        {
            _logger.Info("OnPatientRegistrationChanged - RegisterForPatientRelatedNotificationsAndEventsAsync");
            // For a newly registered patient, this subscribes to that patient's events and then
            // rebuilds the list from its Guid.
            RegisterForPatientRelatedNotificationsAndEventsAsync(args.Current);
            TryUpdateItems();
        }
        else
        {
            _logger.Info("OnPatientRegistrationChanged - DeregisterFromPatientRelatedNotificationsAndEventsAsync");
            // When the patient becomes null, this only unsubscribes and leaves the list untouched,
            // as the comment above requires.
            DeregisterFromPatientRelatedNotificationsAndEventsAsync();
        }
    }
}
