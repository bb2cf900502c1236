/*
 * Keeps the media summary set of the current patient and reloads it when notifications or events
 * show that the patient's media may have changed. Each handler calls DoUpdateMediaList, which
 * marks the set dirty and asks a TimeoutRunner to run TimeoutMediaCallback. That callback loads a
 * new set from the summary gateway. If no patient is open, or the gateway throws
 * OwsInvalidOperationException, it uses an empty set instead, and it raises
 * MediaSummaryListChanged either way. The dirty flag is cleared only after a successful gateway
 * load, so a skipped or failed reload happens again on the next UpdateMediaList call. Subclasses
 * provide DisplayMedia and CanDisplayMedia, and Dispose removes every subscription made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// Base for media catalog models; subclasses decide how selected media are shown and normally
    /// pass them to DoDisplayMedia.
    /// </summary>
    public abstract class MediaCatalogModelBase : NotifyPropertyChangedBase, IMediaCatalogModelBase
    {
        #region Fields

        /// <summary>
        /// Raised by UpdateMediaSummarySet after every replacement of the set, including a
        /// replacement with an empty set.
        /// </summary>
        public event Action MediaSummaryListChanged = () => { }; // initialize with empty delegate to avoid null checks

        private readonly IPatientManager _patientManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IMediaManager _mediaManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
        /// <summary>
        /// Disposal tokens for the notification subscriptions; they are popped, and so disposed, in
        /// the reverse order of registration.
        /// </summary>
        private readonly Stack<IDisposable> _notificationSubscriptionTokens;
        /// <summary>
        /// Created with TimeoutMediaCallback as its work item; UpdateMediaList hands its
        /// updateImmediately flag to Run.
        /// </summary>
        private readonly TimeoutRunner _mediaUpdateRunner;
        /// <summary>
        /// Always replaced as a whole, never changed in place; ClearMediaSummarySet tests for the
        /// EmptyMediaSummarySet type to skip a clear that would change nothing.
        /// </summary>
        private IMediaSummarySet _mediaSummarySet = new EmptyMediaSummarySet(); // initialize with empty summary to avoid null checks;
        /// <summary>
        /// Set by DoUpdateMediaList and ClearMediaSummarySet and reset only after a successful
        /// gateway load; while it is false, UpdateMediaList does nothing.
        /// </summary>
        private bool _isDirty = false;
        private ILogger _logger;

        #endregion

        #region LifeCycle

        /// <summary>
        /// The subscriptions are registered in this base constructor, so handlers, including the
        /// virtual OnViewActivated, can be called before a derived constructor has finished.
        /// </summary>
        protected MediaCatalogModelBase(IPatientManager patientManager, IMediaManager mediaManager, IMediaSummaryGateway mediaSummaryGateway, IOwsEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, IMediaWorkspaceSelectionStrategies selectionStrategies, INotificationReceiver notificationReceiver, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow, ILoggerService loggerService, TimeoutRunnerFactory timeoutRunnerFactory)
        {
            this._patientManager = patientManager;
            this._eventAggregator = eventAggregator;
            this._mediaManager = mediaManager;
            this._mediaSummaryGateway = mediaSummaryGateway;
            this._mediaSessionManager = mediaSessionManager;
            this._selectionStrategies = selectionStrategies;
            this._openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
            // GetType() returns the runtime subclass, so log entries carry the concrete model's
            // type.
            this._logger = loggerService.GetLogger(GetType());

            // The runner must exist before the subscriptions are made, because every handler
            // reaches it through DoUpdateMediaList.
            _mediaUpdateRunner = timeoutRunnerFactory.Create(TimeoutMediaCallback, 500, 3000);

            _notificationSubscriptionTokens = RegisterAtNotificationsAndEvents(notificationReceiver);
        }

        #endregion LifeCycle

        #region Properties

        public int MediaSummaryListCount => _mediaSummarySet.Summaries.Count;

        public IMediaSummarySet MediaSummaryList => _mediaSummarySet;

        /// <summary>
        /// May be null when no patient is open, which is why the notification handlers check for
        /// null before comparing GUIDs.
        /// </summary>
        internal IPatientModel CurrentPatient => _patientManager.CurrentPatientModel;

        protected IMediaSessionManager MediaSessionManager => _mediaSessionManager;

        #endregion Properties

        #region Api

        public abstract void DisplayMedia(IEnumerable<IMediaSummaryContainer> media);

        public abstract bool CanDisplayMedia();

        /// <summary>
        /// Requests an immediate reload, but only if something has marked the set dirty; otherwise
        /// the call has no effect.
        /// </summary>
        public void TryUpdateItems()
        {
            UpdateMediaList(updateImmediately: true);
        }

        /// <summary>
        /// Standard dispose pattern; Dispose(bool) deregisters whatever value the flag has.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Api

        #region Internal Api

        internal IPatientModel OpenPatient(Guid patientGuid)
        {
            return _patientManager.OpenPatientModel(patientGuid);
        }

        internal IMediaBaseModel LoadMediaModel(Guid guid)
        {
            return _mediaManager.GetMediaModel<IMediaBaseModel>(guid);
        }

        internal bool CheckMediumExists(int mediaId)
        {
            return _mediaManager.DoesMediumExist(mediaId);
        }

        #endregion Internal Api

        #region Internal Methods

        /// <summary>
        /// Only runs the runner while the set is marked dirty; the default of false is passed to
        /// Run unchanged.
        /// </summary>
        internal void UpdateMediaList(bool updateImmediately = false)
        {
            if (_isDirty)
            {
                _mediaUpdateRunner.Run(updateImmediately);
            }
        }

        protected void ClearMediaSummarySet()
        {
            // Returning here also skips MediaSummaryListChanged, so listeners get no event for a
            // clear that changes nothing.
            if (_mediaSummarySet is EmptyMediaSummarySet)
 
                return; //no update needed - empty

            // The flag stays set after the clear, so the next UpdateMediaList reloads from the
            // gateway and does not keep the empty set.
            _isDirty = true; // Comparing every media to find out, if list should be updated is very slow --> update is performed, no matter if something has changed or not
            
            UpdateMediaSummarySet(new EmptyMediaSummarySet());
        }


        #endregion Internal Methods

        #region Event & Notification Callbacks

        /// <summary>
        /// Hook called on the UI thread for each WorkspaceChangedEvent; the base version does
        /// nothing.
        /// </summary>
        protected virtual void OnViewActivated(LayoutableView obj)
        {
        }

        #endregion Event & Notification Callbacks

        /// <summary>
        /// A second call finds the token stack already empty, so only the three unsubscribe calls
        /// are repeated.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            DeregisterFromNotificationsAndEvents();
        }

        #region Helper Methods

        /// <summary>
        /// When the workflow's CanExecute rejects the payload, nothing is shown and no error is
        /// reported.
        /// </summary>
        protected void DoDisplayMedia(IEnumerable<IMediaSummaryContainer> selectedMediaContainers, IMediaWorkspaceSelectionStrategy mediaWorkspaceSelectionStrategy = null)
        {
            mediaWorkspaceSelectionStrategy ??= _selectionStrategies.OpenThenCatalog; // Cache might not contains needed models ==> use open-then-catalog selection strategy
            var payload = new DisplayMediaPayload(selectedMediaContainers, mediaWorkspaceSelectionStrategy);
            if (_openPatientAndShowMediaWorkflow.CanExecute(payload))
            {
                _openPatientAndShowMediaWorkflow.Execute(payload);
            }
        }

        /// <summary>
        /// The three event subscriptions made first are not tokens;
        /// DeregisterFromNotificationsAndEvents removes them by explicit Unsubscribe and -= calls,
        /// so both places must be kept in step.
        /// </summary>
        private Stack<IDisposable> RegisterAtNotificationsAndEvents(INotificationReceiver notificationReceiver)
        {
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(OnViewActivated, OwsThreadOption.UIThread);
            MediaFilter.ShowDeletedDataChanged += OnMediaListUpdateNecessary;
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientRegistrationChanged, OwsThreadOption.UIThread);

            var subscriptionTokens = new Stack<IDisposable>();

            // Reloads only when the insourced media belong to the open patient.
            subscriptionTokens.Push(notificationReceiver.RegisterFor<MediaInsourcedNotification>(notification =>
            {
                if (_patientManager.CurrentPatientModel != null && notification.PatientGuid == _patientManager.CurrentPatientModel.Guid)
                {
                    DoUpdateMediaList();
                }
            }));

            // A notification without a patient GUID reloads for any open patient, or with none
            // open; one with a GUID reloads only if it matches the current patient.
            subscriptionTokens.Push(notificationReceiver.RegisterFor<AcquisitionFinishedNotification>(notification =>
            {
                _logger.Debug("AcquisitionFinishedNotification received.");
                if (notification.PatientGuid != null)
                {
                    if (_patientManager.CurrentPatientModel != null &&
                        notification.PatientGuid == _patientManager.CurrentPatientModel.Guid)
                    {
                        DoUpdateMediaList();
                    }
                }
                else
                {
                    DoUpdateMediaList();
                }
            }));

            // Same rule as for acquisitions: a null PatientGuid always reloads, a set one must
            // match the current patient.
            subscriptionTokens.Push(notificationReceiver.RegisterFor<ImportFinishedNotification>(notification =>
            {
                if (notification.PatientGuid != null)
                {
                    if (_patientManager.CurrentPatientModel != null &&
                        notification.PatientGuid == _patientManager.CurrentPatientModel.Guid)
                    {
                        DoUpdateMediaList();
                    }
                }
                else
                {
                    DoUpdateMediaList();
                }
            }));

            // IsCurrentPatientAffected applies the null and match checks in one place.
            subscriptionTokens.Push(notificationReceiver.RegisterFor<PreviewImageGeneratedNotification>(notification =>
                                                                                                                    {
                                                                                                                        if (!IsCurrentPatientAffected(notification.PatientGuid))
                                                                                                                        { return; }
                                                                                                                        DoUpdateMediaList();
                                                                                                                    }));

            subscriptionTokens.Push(notificationReceiver.RegisterFor<MediaChangedNotification>(notification =>
                                                                                                           {
                                                                                                               if (_patientManager.CurrentPatientModel != null && notification.PatientGuid == _patientManager.CurrentPatientModel.Guid)
                                                                                                               {
                                                                                                                   DoUpdateMediaList();
                                                                                                               }
                                                                                                           }));

            subscriptionTokens.Push(notificationReceiver.RegisterFor<MediaDeleteNotification>(notification =>
                                                                                                          {
                                                                                                              // This notification names its patient through
                                                                                                              // AffectedPatientGuid, not PatientGuid.
                                                                                                              if (_patientManager.CurrentPatientModel != null && notification.AffectedPatientGuid == _patientManager.CurrentPatientModel.Guid)
                                                                                                              {
                                                                                                                  DoUpdateMediaList();
                                                                                                              }
                                                                                                          }));

            subscriptionTokens.Push(notificationReceiver.RegisterFor<MediaAddedNotification>(notification =>
            {
                _logger.Debug($"Received MediaAddedNotification: {notification}.");
                // The null check comes first, so reading Value cannot throw; a null GUID never
                // reloads here, unlike the acquisition and import handlers.
                if (notification.PatientGuid != null && (_patientManager.CurrentPatientModel != null && notification.PatientGuid.Value == _patientManager.CurrentPatientModel.Guid))
                {
                    DoUpdateMediaList();
                }
            }));

            // Hidden, moved and state-changed media reload the list for whatever patient is open,
            // with no patient check.
            subscriptionTokens.Push(notificationReceiver.RegisterFor<HideMediaNotification>(notification =>
            {
                DoUpdateMediaList();
            }));
            
            subscriptionTokens.Push(notificationReceiver.RegisterFor<MediaMovedNotification>(notification =>
            {
                DoUpdateMediaList();
            }));

            subscriptionTokens.Push(notificationReceiver.RegisterFor<FindingAddedNotification>(notification =>
                                                                                                            {
                                                                                                                if (_patientManager.CurrentPatientModel != null && notification.PatientGuid == _patientManager.CurrentPatientModel.Guid)
                                                                                                                {
                                                                                                                    DoUpdateMediaList();
                                                                                                                }
                                                                                                            }));

            // Registered through the notification receiver even though its name ends in Event.
            subscriptionTokens.Push(notificationReceiver.RegisterFor<LorveLorStateChangedEvent>(notification =>
            {
                DoUpdateMediaList();
            }));

            return subscriptionTokens;
        }


        /// <summary>
        /// Reverses RegisterAtNotificationsAndEvents: the same three handlers are unsubscribed,
        /// then every token is popped and disposed.
        /// </summary>
        private void DeregisterFromNotificationsAndEvents()
        {
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Unsubscribe(OnViewActivated);
            MediaFilter.ShowDeletedDataChanged -= OnMediaListUpdateNecessary;
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Unsubscribe(OnPatientRegistrationChanged);

            // The null-conditional test ends the loop when the stack is empty.
            while (_notificationSubscriptionTokens?.Count > 0)
            {
                _notificationSubscriptionTokens.Pop()?.Dispose();
            }
        }
        /// <summary>
        /// Example: a null GUID, or no open patient, gives false; a GUID equal to the open
        /// patient's Guid gives true.
        /// </summary>
        private bool IsCurrentPatientAffected(Guid? updatedPatientGuid)
        {
            return updatedPatientGuid != null && _patientManager.CurrentPatientModel != null &&
                _patientManager.CurrentPatientModel.Guid == updatedPatientGuid;
        }

        /// <summary>
        /// The bool that ShowDeletedDataChanged passes is ignored; any change of the filter forces
        /// a reload.
        /// </summary>
        private void OnMediaListUpdateNecessary(bool parameter)
        {
            DoUpdateMediaList();
        }

        /// <summary>
        /// The event arguments are not read; any change of patient registration reloads the list.
        /// </summary>
        private void OnPatientRegistrationChanged(OwsValueChangedEventArgs<IPatientModel> patient)
        {
            DoUpdateMediaList();
        }

        private void TimeoutMediaCallback()
        {
            _logger.Debug("Update media summary set.");
            // With no open patient the list is emptied, but the dirty flag stays set, so a later
            // UpdateMediaList tries again.
            if (_patientManager.CurrentPatientModel == null)
            {
                UpdateMediaSummarySet(new EmptyMediaSummarySet());
                return;
            }
            try
            {
                // Only OwsInvalidOperationException is caught; any other exception leaves the old
                // set and the dirty flag in place and goes back to the runner.
                UpdateMediaSummarySet(_mediaSummaryGateway.GetSummarySet(_patientManager.CurrentPatientModel));
            }
            catch (OwsInvalidOperationException exception)
            {
                // The list is emptied before logging, so listeners do not keep showing data that
                // may be stale.
                UpdateMediaSummarySet(new EmptyMediaSummarySet());
                _logger.ErrorFormat("Could not update media-summary-set. Exception: {0} Stacktrace: {1}", exception.Message, exception.StackTrace);
                return;
            }
            // Reached only after a successful gateway load, so only that path ends the dirty
            // state.
            _isDirty = false;
        }

        /// <summary>
        /// Assigns first and notifies after, so handlers of MediaSummaryListChanged already read
        /// the new set.
        /// </summary>
        private void UpdateMediaSummarySet(IMediaSummarySet value)
        {
            _mediaSummarySet = value;
            MediaSummaryListChanged?.Invoke();
        }

        /// <summary>
        /// Used by every notification and event handler: it marks the set dirty so that
        /// UpdateMediaList does not skip the immediate run.
        /// </summary>
        private void DoUpdateMediaList()
        {
            _isDirty = true;
            UpdateMediaList(updateImmediately: true);
        }
       

        #endregion Helper Methods
    }
}
