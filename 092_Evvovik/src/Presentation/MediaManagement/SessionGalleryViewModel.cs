/*
 * Keeps a gallery of the registered patient's saved media sessions in step with the session that
 * the session manager has open, and offers commands to restore a listed session, save the open
 * one, or save it as a numbered copy. UpdateSessions pulls session summaries from the session
 * manager and wraps each in a display model with a preview image; SessionsView then hides unnamed
 * entries, groups them through the converter and sorts them in descending order by the selected
 * property. HandlePropertyChanged matches CurrentSession to the manager's open session by Guid, or
 * builds an unlisted placeholder when that session has not been saved yet. While the view is
 * visible, aggregator events mark the open session as modified or refresh the list, and
 * persistence events from another station block saving. OnVisibilityChanged(true) must run before
 * the list fills or any event subscriptions exist; OnVisibilityChanged(false) releases them, and
 * Dispose detaches the remaining handlers.
 */
namespace Evvovik.Presentation.MediaManagement
{
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.Events;
    using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
    using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFramePropertyChangedEvents;
    using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
    using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Types;
    using Resources = VelnoLin.Resources.Properties.BasicResources;
    using CommonResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;
    using MediaSessionTitleChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.MediaSessionTitleChangedEvent;
    using MediaSessionPersistanceChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.MediaSessionPersistanceChangedEvent;
    using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
    using Evvovik.Sidexis.Business.Common.MediaSession;
    using Evvovik.Sidexis.Common.Resources.Properties;
    using Evvovik.Presentation.MediaManagement.Converter;
    using Evvovik.MediaManagement.Resources.Properties;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using System.Windows.Input;
    using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
    using VelnoLin.Shell.Contracts.Dialog;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;

    /// <summary>
    /// View model for interactions in the gallery view.
    /// </summary>
    public sealed partial class SessionGalleryViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Maps each localized sort label to the property name that the view sorts on. The keys are
        /// resource strings, so two labels that localize to the same text would make the
        /// initializer throw when the type is first used.
        /// </summary>
        private static readonly Dictionary<string, string> _predefinedLocalizedSortItems = new Dictionary<string, string>()
        {
            { Evvovik.MediaManagement.Resources.Properties.Resources.Label_SortCreated, "CreationTime" },
            { Evvovik.MediaManagement.Resources.Properties.Resources.Label_SortLastModified, "LastChanged" },
        };

        /// <summary>
        /// Guards only the one-time creation of _sessionsView in the SessionsView getter.
        /// </summary>
        private readonly object _lock;
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IImageRepository _imageRepository;
        private readonly IMediaSessionManager _sessionManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;
        private readonly RestoreSessionClientWorkflow _restoreSessionClientWorkflow;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly SessionGroupNameConverter _converter;
        private readonly IMediaSessionIconRegistrar _mediaSessionIconRegistrar;
        /// <summary>
        /// Created with this instance and the aggregator. It is emptied by UnsubscribeAllAsync on
        /// hide and disposed in Dispose.
        /// </summary>
        private readonly OwsWeakEventSubscriptionManager _patientRelatedEventSubscriptions;
        private readonly IPatientClosable _patientClosable;

        /// <summary>
        /// Lets Dispose run its detaching steps only once.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Holds one of the unlocalized property names from _predefinedLocalizedSortItems. The
        /// getter fills it lazily with "LastChanged" when it is blank.
        /// </summary>
        private string _selectedSortItem;

        /// <summary>
        /// Marks whether the currently opened session was saved by another station or not.
        /// </summary>
        private bool _sessionSavedByOtherStation;
        /// <summary>
        /// Created lazily by the SessionsView getter. Everything outside that getter reaches it
        /// through the property.
        /// </summary>
        private ICollectionView _sessionsView;
        /// <summary>
        /// Changed only through the CurrentSession setter, which moves the PropertyChanged
        /// subscription to the new value.
        /// </summary>
        private SessionSummaryDisplayViewModel _currentSession;

        /// <summary>
        /// Subscription token created when subscribing to an MediaSessionTitleChangedEvent.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionTitleChanged;

        /// <summary>
        /// Subscription token created when subscribing to an MediaWorkspaceClosedEvent.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionWorkspaceClosedChanged;

        /// <summary>
        /// Subscription token created when subscribing to an CurrentMediaWorkspaceChangedEvent.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionCurrentWorkspaceChanged;

        /// <summary>
        /// Subscription token created when subscribing to an MediaFramePropertyChangedEvent.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionMediaFramePropertyChanged;

        /// <summary>
        /// Subscription token created when subscribing to an MediaFrameProjectionChangedEvent.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionMediaProjectionChanged;

        /// <summary>
        /// Subscription token created when subscribing to an MediaSessionPersistanceChangedEvent.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionMediaSessionPersistanceChanged;

        private readonly IOwsUICommand _restoreSessionCommand;
        private readonly IOwsUICommand _saveSessionCommand;
        private readonly IOwsUICommand _saveSessionCopyCommand;
        /// <summary>
        /// The single backing list behind Sessions and SessionsView. UpdateSessions clears and
        /// refills this same instance, so the default collection view that is bound to it stays
        /// valid.
        /// </summary>
        private readonly ObservableCollection<SessionSummaryDisplayViewModel> _sessions;

        /// <summary>
        /// A combination of configurations for this viewmodel.
        /// </summary>
        private IOwsCategorizedConfiguration _categorizedConfiguration;

        #region Ctor

        /// <summary>
        /// The session manager and the helper may be null, and each is hooked up only when present.
        /// The order matters: _eventAggregator must be assigned before the subscription manager
        /// that uses it, and _sessions and _converter must exist before HandlePropertyChanged and
        /// SessionsView read them.
        /// </summary>
        public SessionGalleryViewModel(
            ILoggerService loggerService,
            IDialogService dialogService,
            IOwsEventAggregator eventAggregator,
            IImageRepository imageRepository,
            IMediaSessionManager sessionManager,
            IPatientRegistrationManager patientRegistrationManager,
            ISaveSessionInteractionHandler saveSessionInteractionHandler,
            RestoreSessionClientWorkflow restoreSessionClientWorkflow,
            IUIDispatcherContext dispatcherContext,
            IMediaSessionIconRegistrar mediaSessionIconRegistrar,
            ICurrentMediaSessionHelper currentMediaSessionHelper,
            IPatientClosable patientClosable,
            IOwsCategorizedConfiguration categorizedConfiguration
            )
        {
            this._lock = new object();
            this._logger = loggerService.GetLogger(this.GetType());
            this._dialogService = dialogService;
            this._eventAggregator = eventAggregator;
            this._patientRelatedEventSubscriptions = new OwsWeakEventSubscriptionManager(this, this._eventAggregator);
            this._imageRepository = imageRepository;
            this._sessionManager = sessionManager;
            this._patientRegistrationManager = patientRegistrationManager;
            this._saveSessionInteractionHandler = saveSessionInteractionHandler;
            this._restoreSessionClientWorkflow = restoreSessionClientWorkflow;
            this._dispatcherContext = dispatcherContext;
            this._converter = new SessionGroupNameConverter();
            this._sessions = new ObservableCollection<SessionSummaryDisplayViewModel>();
            this._mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            this._patientClosable = patientClosable;
            this.CategorizedConfiguration = categorizedConfiguration;

            if (this._sessionManager != null)
            {
                // Any property change on the session manager re-runs the matching of
                // CurrentSession against the manager's open session.
                this._sessionManager.PropertyChanged += this.HandlePropertyChanged;
            }
            
            // The helper must implement INotifyPropertyChanged, or the cast throws. Passing
            // string.Empty to the WPF weak event manager subscribes HandleChange to every property
            // of the helper, so any change there can mark the open session as modified.
            if(currentMediaSessionHelper != null)
                PropertyChangedEventManager.AddHandler((INotifyPropertyChanged)currentMediaSessionHelper, this.HandleChange, string.Empty);

            // Performs the first matching of CurrentSession. HandlePropertyChanged never reads its
            // arguments, so null is passed. Sessions is still empty at this point, so an open
            // session with a registered patient gets a placeholder display model.
            this.HandlePropertyChanged(null, null);

            // Restore takes the clicked item as its parameter. Save and save-copy act only on
            // CurrentSession and ignore parameters.
            this._restoreSessionCommand = new OwsUICommand(this.ExecuteRestoreCommand, this.CanExecuteRestoreCommand);
            this._saveSessionCommand = new OwsUICommand(this.ExecuteSaveCommand, this.CanExecuteSaveCommand);
            this._saveSessionCopyCommand = new OwsUICommand(this.ExecuteSaveCopyCommand, this.CanExecuteSaveCopyCommand);
        }



        #endregion

        #region Commands

        /// <summary>
        /// A command that restores the provided session or session bound to the sender.
        /// </summary>
        public IOwsUICommand RestoreSessionCommand => this._restoreSessionCommand;

        /// <summary>
        /// A command that saves the current session.
        /// </summary>
        public IOwsUICommand SaveSessionCommand => this._saveSessionCommand;

        /// <summary>
        /// A command that saves the current session as copy.
        /// </summary>
        public IOwsUICommand SaveSessionCopyCommand => this._saveSessionCopyCommand;

        #endregion Commands

        #region Cli-Binding

        /// <summary>
        /// Holds the list of availabel sessions of the currently selected patient.
        /// </summary>
        public ObservableCollection<SessionSummaryDisplayViewModel> Sessions
        {
            get { return this._sessions; }
        }

        /// <summary>
        /// Collection view for the collection and its sorting.
        /// </summary>
        public ICollectionView SessionsView
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the view exists, and
                // the inner test keeps a second thread from wiring the filter and grouping twice.
                if (this._sessionsView == null)
                {
                    lock (this._lock)
                    {
                        if (this._sessionsView == null)
                        {
                            // WPF returns the shared default view for this collection, so any
                            // other binding to Sessions sees the same filter, grouping and
                            // sorting.
                            this._sessionsView = CollectionViewSource.GetDefaultView(this.Sessions);
                            this._sessionsView.Filter += this.HandleSessionFilter;

                            // With no PropertyName set, the group description passes each whole
                            // item to the converter, which returns the group name.
                            this._sessionsView.GroupDescriptions.Add(new PropertyGroupDescription() { Converter = this._converter });

                            // HandleSortChanged reads SessionsView again. The field is already
                            // assigned at this point, so the getter returns at once and does not
                            // re-enter the creation block.
                            this.HandleSortChanged();
                        }
                    }
                }

                return this._sessionsView;
            }
        }

        /// <summary>
        /// Describes the information of the session object that can optionally be restored.
        /// </summary>
        public SessionSummaryDisplayViewModel CurrentSession
        {
            get { return this._currentSession; }
            set
            {
                // Reassigning the same object does nothing, so handlers are not attached twice and
                // no change notification is raised.
                if (this._currentSession == value)
                {
                    return;
                }

                // Detaches from the previous display model so that a replaced model no longer
                // reports into this view model.
                if (this._currentSession != null)
                {
                    this._currentSession.PropertyChanged -= this.HandleCurrentSessionPropertyChanged;
                }

                this._currentSession = value;

                if (this._currentSession != null)
                {
                    this._currentSession.PropertyChanged += this.HandleCurrentSessionPropertyChanged;
                }

                this.RaisePropertyChanged(nameof(this.CurrentSession));
            }
        }

        /// <summary>
        /// Describes the centrally managed session.
        /// </summary>
        public IMediaSessionModel CurrentSessionModel => this._sessionManager.CurrentMediaSession;

        /// <summary>
        /// Localized items as dictionary readonly.
        /// -key: Localized sort item, used as source element.
        /// --value: Unlocalized property name, used for sorting.
        /// </summary>
        public IReadOnlyDictionary<string, string> LocalizedSortItems => SessionGalleryViewModel._predefinedLocalizedSortItems;
        
        /// <summary>
        /// Selected item for the combobox representing the sorting property.
        /// </summary>
        /// <remarks>
        /// This property will accept only unlocalized properties.
        /// </remarks>
        public string SelectedSortItem
        {
            get
            {
                // A blank value falls back to "LastChanged" through the setter, so the first read
                // also stores the default and applies the sort.
                if (String.IsNullOrWhiteSpace(this._selectedSortItem))
                {
                    this.SelectedSortItem = "LastChanged";
                }

                return this._selectedSortItem;
            }
            set
            {
                // HandleSortChanged is passed to CompareSetRaiseProperty together with the new
                // value, so that a change of selection re-sorts the view.
                this.CompareSetRaiseProperty(ref this._selectedSortItem, value, null, null, nameof(this.SelectedSortItem), this.HandleSortChanged, this);
            }
        }

        /// <summary>
        /// Gets a string for the tooltip of the save current session command that describes why the session cannot be saved.
        /// </summary>
        /// <remarks>
        /// When there is currently no session to be saved or can be saved, an empty string will be returned.
        /// </remarks>
        public string SaveSessionCommandToolTip
        {
            get
            {
                // Gives text only while the other-station flag is set. The code that flips the
                // flag raises a change for this property each time.
                if (this._sessionSavedByOtherStation)
                {
                    return CommonResources.ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// A combination of configurations for this viewmodel.
        /// </summary>
        public IOwsCategorizedConfiguration CategorizedConfiguration
        {
            get { return this._categorizedConfiguration; }
            private set
            {
                // Assigned only from the constructor. Assigning the same instance again is
                // ignored.
                if (this._categorizedConfiguration == value)
                {
                    return;
                }

                this._categorizedConfiguration = value;
            }
        }

        #endregion Cli-Binding

        #region Extended Public Interface

        /// <summary>
        /// Explicitly updates the modification state of the current session.
        /// </summary>
        /// <param name="isModified">Value that indicates whether the current session is modified or not.</param>
        public void UpdateModificationState(bool isModified)
        {
            // Without a current display model there is nothing to mark, so the call does nothing.
            if (this.CurrentSession != null)
            {
                this.CurrentSession.HasChanges = isModified;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            if (this._isDisposed)
            {
                return;
            }

            // Releases the weak patient-related subscriptions before the other handlers are
            // detached.
            this._patientRelatedEventSubscriptions.Dispose();

            if (this._sessionManager != null)
            {
                this._sessionManager.PropertyChanged -= this.HandlePropertyChanged;
            }

            // These two are removed by handler delegate, and the overload of HandleChange that
            // matches the event's delegate type is picked. The subscriptions stored as tokens are
            // released by DeregisterFromNotificationsAndEventsAsync.
            this._eventAggregator.GetEvent<MediaFramePropertyChangedEvent>().Unsubscribe(this.HandleChange);
            this._eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Unsubscribe(this.HandleCurrentWorkspaceChanged);
            this._isDisposed = true;
        }

        /// <summary>
        /// Performs the needed actions when the associated workspace becomes visible or hides.
        /// </summary>
        /// <param name="isVisible">Value specifying whether the workspace becomes visible or not.</param>
        /// <returns>Awaitable task object representing the execution.</returns>
        public async Task OnVisibilityChanged(bool isVisible)
        {
            // The awaits in this method capture the caller's context, so UpdateSessions still runs
            // there, even though the awaited helpers continue internally with
            // ConfigureAwait(false).
            if (isVisible)
            {
                // With no registered patient this subscribes nothing, and no title updates arrive
                // until the next visible call.
                await this.RegisterAtPatientRelatedNotificationsAndEventsAsync(this._patientRegistrationManager.RegisteredPatient);
                await this.RegisterAtMediaEventsAsync();
                this.UpdateSessions();
            }
            else
            {
                // Hiding the view drops every aggregator subscription, so changes made while
                // hidden are picked up only by the UpdateSessions call of the next show.
                await this.DeregisterFromNotificationsAndEventsAsync();
            }
        }

        /// <summary>
        /// Triggers an update of all session elements.
        /// </summary>
        public void UpdateSessions()
        {
            var patient = this._patientRegistrationManager.RegisteredPatient;

            // With no registered patient the list is left as it is, not cleared.
            if (patient == null)
            {
                return;
            }

            // The old display models are dropped here. CurrentSession may still point at one of
            // them until the re-match below.
            this.Sessions.Clear();

            // Sorted ascending by LastModified and then deduplicated with the summaries' own
            // equality. The order on screen comes from SessionsView's descending sort, not from
            // this sequence.
            foreach (var session in this._sessionManager.GetSessionsForPatient(patient.Guid)
                                                        .OrderBy(sessionSummary => sessionSummary.LastModified)
                                                        .Distinct()
                                                        .Select(sessionSummary =>
                                                        {
                                                            var sessionDisplayViewModel = new SessionSummaryDisplayViewModel(sessionSummary, this._mediaSessionIconRegistrar, this._sessionManager);
                                                            // Each preview image is loaded synchronously while
                                                            // the list is built, so the time this takes grows
                                                            // with the number of sessions.
                                                            sessionDisplayViewModel.PreviewImage = this._imageRepository.GetPreviewImage(sessionSummary.PreviewFilePath, true);
                                                            return sessionDisplayViewModel;
                                                        }))
            {
                this.Sessions.Add(session);
            }

            // Re-matches CurrentSession to the newly created display model with the same Guid.
            // Without this, it would keep pointing at a model that is no longer in the list.
            this.HandlePropertyChanged(this, new PropertyChangedEventArgs(nameof(this.Sessions)));

            // After the re-match, the modified flag follows the manager's saved state. For
            // example, an open session that has never been saved shows as modified.
            if (this.CurrentSession != null)
            {
                this.UpdateModificationState(!this._sessionManager.IsCurrentSessionSaved);
            }
        }

        #endregion

        #region Eventing Handlers

        /// <summary>
        /// Accepts the two parameter shapes that the restore command receives. A display model
        /// yields its wrapped summary, a summary is returned as it is, and anything else, including
        /// null, yields null.
        /// </summary>
        private static MediaSessionSummary TryGetMediaSessionSummary(object parameter)
        {
            if (parameter is SessionSummaryDisplayViewModel sessionSummary)
            {
                return sessionSummary.MediaSessionSummary;
            }
            else if (parameter is MediaSessionSummary mediaSessionSummary)
            {
                return mediaSessionSummary;
            }

            return null;
        }

        /// <summary>
        /// Closing a workspace changes the open session, so that session is marked as modified.
        /// </summary>
        private void OnMediaWorkspaceClosed(MediaWorkspaceClosedEventArgs args)
        {
            this.UpdateModificationStateIfValid();
        }

        /// <summary>
        /// A change of projection on a media frame also counts as a modification of the open
        /// session.
        /// </summary>
        private void OnMediaFrameProjectionChanged(CurrentMediaFrameChangedEventArgs args)
        {
            this.UpdateModificationStateIfValid();
        }

        /// <summary>
        /// Both guards are needed: without a session model nothing is open, and without a display
        /// model there is nothing to flag.
        /// </summary>
        private void UpdateModificationStateIfValid()
        {
            if (this.CurrentSessionModel == null)
            {
                return;
            }

            if (this.CurrentSession == null)
            {
                return;
            }

            this.UpdateModificationState(true);
        }

        /// <summary>
        /// The title subscription is delivered on the UI thread because its handler renames display
        /// models bound to the view, and the patient's Guid is passed with it. The returned token
        /// is kept so that it can be unsubscribed on hide.
        /// </summary>
        private async Task RegisterAtPatientRelatedNotificationsAndEventsAsync(IPatientModel patient)
        {
            if (patient == null)
            {
                return;
            }

            this._subscriptionTitleChanged = await this._eventAggregator
                .GetEvent<MediaSessionTitleChangedEvent>()
                .SubscribeAsync(this.OnSessionTitleChanged, OwsThreadOption.UIThread, false, patient.Guid)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// All five subscriptions are delivered on the publisher thread, and each token is stored
        /// in its own field for deregistration. Each call overwrites the stored tokens, so the
        /// visible and hidden calls are expected to alternate.
        /// </summary>
        private async Task RegisterAtMediaEventsAsync()
        {
            this._subscriptionMediaFramePropertyChanged = await this._eventAggregator
                .GetEvent<MediaFramePropertyChangedEvent>()
                .SubscribeAsync(this.HandleChange, OwsThreadOption.PublisherThread, false)
                .ConfigureAwait(false);

            this._subscriptionCurrentWorkspaceChanged = await this._eventAggregator
                .GetEvent<CurrentMediaWorkspaceChangedEvent>()
                .SubscribeAsync(this.HandleCurrentWorkspaceChanged, OwsThreadOption.PublisherThread, false)
                .ConfigureAwait(false);

            this._subscriptionWorkspaceClosedChanged = await this._eventAggregator
                .GetEvent<MediaWorkspaceClosedEvent>()
                .SubscribeAsync(this.OnMediaWorkspaceClosed, OwsThreadOption.PublisherThread, false)
                .ConfigureAwait(false);

            this._subscriptionMediaProjectionChanged = await this._eventAggregator
                .GetEvent<MediaFrameProjectionChangedEvent>()
                .SubscribeAsync(this.OnMediaFrameProjectionChanged, OwsThreadOption.PublisherThread, false)
                .ConfigureAwait(false);

            // The persistence handler may run on a non-UI thread, which is why it marshals its
            // list refresh through the dispatcher itself.
            this._subscriptionMediaSessionPersistanceChanged = await this._eventAggregator
                .GetEvent<MediaSessionPersistanceChangedEvent>()
                .SubscribeAsync(this.OnSessionPersistenceChanged, OwsThreadOption.PublisherThread)
                .ConfigureAwait(false);
        }

        private void OnSessionTitleChanged(SessionTitleChangedArgs args)
        {
            // Matches by session Guid. A rename for a session that is not in the current list is
            // ignored.
            var sessionDisplay = this.Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary.Guid == args.SessionGuid);
            if (sessionDisplay != null)
            {
                sessionDisplay.SessionName = args.NewSessionTitle;
            }
        }

        private async Task DeregisterFromNotificationsAndEventsAsync()
        {
            // The weak patient subscriptions go first, then each token-based subscription in turn.
            await this._patientRelatedEventSubscriptions.UnsubscribeAllAsync();

            // A null token means the subscription was never made, for example because no patient
            // was registered, or that it was already released.
            if (this._subscriptionTitleChanged != null)
            {
                await this._eventAggregator
                    .GetEvent<MediaSessionTitleChangedEvent>()
                    .UnsubscribeAsync(this._subscriptionTitleChanged)
                    .ConfigureAwait(false);
                this._subscriptionTitleChanged = null;
            }

            if (this._subscriptionCurrentWorkspaceChanged != null)
            {
                await this._eventAggregator
                    .GetEvent<CurrentMediaWorkspaceChangedEvent>()
                    .UnsubscribeAsync(this._subscriptionCurrentWorkspaceChanged)
                    .ConfigureAwait(false);
                this._subscriptionCurrentWorkspaceChanged = null;
            }

            if (this._subscriptionWorkspaceClosedChanged != null)
            {
                await this._eventAggregator
                    .GetEvent<MediaWorkspaceClosedEvent>()
                    .UnsubscribeAsync(this._subscriptionWorkspaceClosedChanged)
                    .ConfigureAwait(false);
                this._subscriptionWorkspaceClosedChanged = null;
            }

            if (this._subscriptionMediaFramePropertyChanged != null)
            {
                await this._eventAggregator
                    .GetEvent<MediaFramePropertyChangedEvent>()
                    .UnsubscribeAsync(this._subscriptionMediaFramePropertyChanged)
                    .ConfigureAwait(false);
                this._subscriptionMediaFramePropertyChanged = null;
            }

            if (this._subscriptionMediaProjectionChanged != null)
            {
                await this._eventAggregator
                    .GetEvent<MediaFrameProjectionChangedEvent>()
                    .UnsubscribeAsync(this._subscriptionMediaProjectionChanged)
                    .ConfigureAwait(false);
            }

            if (this._subscriptionMediaSessionPersistanceChanged != null)
            {
                await this._eventAggregator
                    .GetEvent<MediaSessionPersistanceChangedEvent>()
                    .UnsubscribeAsync(this._subscriptionMediaSessionPersistanceChanged)
                    .ConfigureAwait(false);
            }
        }

        private void OnSessionPersistenceChanged(SessionPersistanceChangedArgs persistanceChangedArgs)
        {
            var patient = this._patientRegistrationManager.RegisteredPatient;

            // Events are ignored when no patient is registered or when they concern another
            // patient's sessions.
            if (patient == null
                || persistanceChangedArgs == null)
            {
                return;
            }

            if (patient.Guid != persistanceChangedArgs.PatientGuid)
            {
                return;
            }

            // Guid.Empty stands for no open session. The condition below requires it to differ
            // from Guid.Empty, so a persistence event can never match when nothing is open.
            var sessionGuid = this.CurrentSessionModel != null ? this.CurrentSessionModel.Guid : Guid.Empty;

            // The currently opened session was saved at another station
            if (!this._sessionSavedByOtherStation
                && persistanceChangedArgs.AffectsAvailableFunctionality
                && sessionGuid != Guid.Empty
                && sessionGuid == persistanceChangedArgs.SessionGuid
                && !Environment.MachineName.Equals(persistanceChangedArgs.SendingStationName))
            {
                // This is reached only for the first qualifying event. The session must be the
                // open one, the change must affect the available functions, and the sender's
                // machine name must differ from this one. For example, if station B saves the
                // session that station A has open, A sets the flag and disables saving; A's own
                // saves never set it.
                this._sessionSavedByOtherStation = true;
                // Refreshes the tooltip that explains why saving is disabled.
                // CanExecuteSaveCommand reads the same flag.
                this.RaisePropertyChanged(nameof(this.SaveSessionCommandToolTip));
            }

            // UpdateSessions changes the bound ObservableCollection, so it is posted to the UI
            // dispatcher when this runs on another thread. BeginInvoke queues the call, so the
            // list refresh happens after this handler returns.
            if (this._dispatcherContext.IsDispatchRequired)
            {
                this._dispatcherContext.BeginInvoke(this.UpdateSessions);
            }
            else
            {
                this.UpdateSessions();
            }
        }

        /// <summary>
        /// Handles change event to track changes that are done in current session.
        /// </summary>
        /// <param name="args">The args instance containing the event data.</param>
        private void HandleChange(MediaFramePropertyChangedEventEventArgs args)
        {
            // Turns the aggregator event into the PropertyChanged form. Null args or a null name
            // become an empty string, which does not equal "Interaction" and therefore still marks
            // the session as modified.
            this.HandleChange(this, new PropertyChangedEventArgs(args?.PropertyName ?? string.Empty));
        }

        /// <summary>
        /// Handles changes on media frame and updates the modification state of current session.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void HandleChange(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Serves both the aggregator's frame events and every property change of the session
            // helper.
            if (this.CurrentSessionModel == null)
            {
                return;
            }

            if (this.CurrentSession == null)
            {
                return;
            }

            // A change of the property named "Interaction" is not treated as a modification of the
            // session. Any other name, for example "Brightness", sets HasChanges to true.
            if (eventArgs?.PropertyName == "Interaction")
            {
                return;
            }

            this.UpdateModificationState(true);
        }

        /// <summary>
        /// Called for every change on the session manager, from the constructor and after each list
        /// rebuild. It re-derives CurrentSession from the manager's open session instead of relying
        /// on the arguments.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // CurrentSessionModel reads through to the manager, so bindings are told to re-read it
            // on every manager change.
            this.RaisePropertyChanged(nameof(this.CurrentSessionModel));

            var currentSessionGuid = this.CurrentSession?.MediaSessionSummary?.Guid ?? Guid.Empty;
            var currentSessionModelGuid = this.CurrentSessionModel != null ? this.CurrentSessionModel.Guid : Guid.Empty;
            // True when the displayed Guid differs from the open session's Guid, or when nothing
            // is open. For example, if the flag was set for session X and the user then opens Y,
            // the Guids differ and the flag is cleared. A list rebuild keeps X's Guid, so the flag
            // stays.
            var sessionChanged = currentSessionGuid != currentSessionModelGuid || currentSessionModelGuid == Guid.Empty;

            // Another or no session is loaded, so saving is possible again
            if (this._sessionSavedByOtherStation && sessionChanged)
            {
                this._sessionSavedByOtherStation = false;
                this.RaisePropertyChanged(nameof(this.SaveSessionCommandToolTip));
            }

            // Reset when no session or no patient is available
            if (this.CurrentSessionModel == null
                || this._patientRegistrationManager.RegisteredPatient == null)
            {
                // With no open session or no patient there is nothing to show as current, and any
                // handler on the old display model is detached.
                this.CurrentSession = null;
                return;
            }

            // Matching is by Guid, because UpdateSessions creates new display objects on every
            // rebuild.
            this.CurrentSession = this.Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary.Guid == this.CurrentSessionModel.Guid);

            // Session is not yet part of the saved sessions
            if (this.CurrentSession == null)
            {
                // The open session has not been saved yet, so its summary is built from the live
                // model. The creation timestamp fills all three time values, an empty string fills
                // the following argument, and the open workspaces' type names fill the workspace
                // list.
                var workspaceSummaries = this.CurrentSessionModel.OpenMediaWorkspaces.Select(mediaWorkspaceModel => new MediaWorkspaceSummary(mediaWorkspaceModel.LogicalTypeName)).ToList();
                var mediaSessionSummary = new MediaSessionSummary(this.CurrentSessionModel.Guid, this._patientRegistrationManager.RegisteredPatient.Guid, this.CurrentSessionModel.Title, this.CurrentSessionModel.IsAnonymous, this.CurrentSessionModel.CreationTimeStamp, this.CurrentSessionModel.CreationTimeStamp, this.CurrentSessionModel.CreationTimeStamp, string.Empty, workspaceSummaries);
                // This placeholder is never added to Sessions, so it does not appear in the
                // gallery but still drives the save commands. Each call that reaches this line
                // creates a new instance, so the setter re-subscribes and raises a change every
                // time.
                this.CurrentSession = new SessionSummaryDisplayViewModel(mediaSessionSummary, this._mediaSessionIconRegistrar, this._sessionManager);
            }
        }

        #endregion Eventing Handlers

        #region Workloads

        /// <summary>
        /// Items that are not display models, and sessions whose name is null, empty or whitespace,
        /// are hidden from the view.
        /// </summary>
        private bool HandleSessionFilter(object item)
        {
            var session = item as SessionSummaryDisplayViewModel;

            var sessionName = session?.SessionName;

            return !String.IsNullOrWhiteSpace(sessionName);
        }

        private void HandleSortChanged()
        {
            // A single sort in descending order on the selected property. With "LastChanged", for
            // example, the most recently modified session comes first.
            var sortDescription = new SortDescription();
            sortDescription.PropertyName = this.SelectedSortItem;
            sortDescription.Direction = ListSortDirection.Descending;

            // Clearing first keeps exactly one sort description, so switching between the two sort
            // items never stacks sort keys.
            this.SessionsView.SortDescriptions.Clear();
            this.SessionsView.SortDescriptions.Add(sortDescription);

            // The converter cannot observe this selection itself, so it is told whether
            // "LastChanged" is selected. Refresh then rebuilds grouping and sorting with the new
            // setting.
            this._converter.UseLastChanged = this.SelectedSortItem == "LastChanged";
            this.SessionsView.Refresh();
        }

        private void HandleCurrentWorkspaceChanged(CurrentMediaWorkspaceChangedEventArgs args)
        {
            if (this.CurrentSessionModel == null)
            {
                return;
            }

            if (this.CurrentSession == null)
            {
                return;
            }

            // Unlike the other frame events, which always mark a change, switching the current
            // workspace copies the manager's saved state. Switching back to a saved session
            // therefore clears the modified mark.
            this.UpdateModificationState(!this._sessionManager.IsCurrentSessionSaved);
        }

        /// <summary>
        /// Builds the next free numbered name. With an empty suffix, trailing digits are stripped
        /// from the current name; otherwise the suffix is appended. The highest number already used
        /// after that base, plus one, is then added. For example, copying "Scan" with suffix "-C"
        /// while "Scan-C1" and "Scan-C2" exist gives "Scan-C3".
        /// </summary>
        private string GetValidMaxLengthSessionName(string currentSessionName, string suffix)
        {
            bool nameLengthValid = false;
            string sessionbaseName = string.IsNullOrEmpty(suffix) ? this.RemoveTrailingNumber(currentSessionName) : currentSessionName + suffix;
            int lastUsedSessionNameNumber = this.GetLastUsedSessionNameNumber(sessionbaseName);

            string sessionName = sessionbaseName + (lastUsedSessionNameNumber + 1);

            // Names of up to 350 characters pass. Longer names are cut and the method recurses
            // once more with an empty suffix to renumber them. For example, a 360-character name
            // with suffix "-C" and no earlier copies gives 363 characters; it is cut to 347
            // characters plus "-C1", and the recursion strips the "1", finds the highest used
            // number for that cut base, and appends the next one.
            if (sessionName.Length > 350)
            {
                currentSessionName = this.ShortenStringToValidLength(sessionName, suffix + (lastUsedSessionNameNumber + 1), 350);
                suffix = string.Empty;
            }
            else
            {
                nameLengthValid = true;
            }

            return nameLengthValid ? sessionName : this.GetValidMaxLengthSessionName(currentSessionName, suffix);
        }

        private string RemoveTrailingNumber(string currentSessionName)
        {
            // Only a run of digits at the very end is removed: "Scan12" becomes "Scan", "Scan-12"
            // becomes "Scan-", and "Scan" stays unchanged.
            Regex trailingNumberRegex = new Regex(@"\d+$");
            return trailingNumberRegex.Replace(currentSessionName, string.Empty);
        }

        private string ShortenStringToValidLength(string toCheck, string stringToAdd, int maxLength)
        {
            // The number of leading characters to keep, so that the result plus stringToAdd is
            // exactly maxLength. stringToAdd must not be longer than maxLength, or the count turns
            // negative and Substring throws.
            int NumberOfCharactersToShorten = maxLength - stringToAdd.Length;

            // A string that already fits is not cut; stringToAdd is simply appended.
            if (NumberOfCharactersToShorten > toCheck.Length)
            {
                return toCheck + stringToAdd;
            }

            return toCheck.Substring(0, NumberOfCharactersToShorten) + stringToAdd;
        }

        private int GetLastUsedSessionNameNumber(string sessionName)
        {
            List<int> usedSessionNumbers = new List<int>();

            // Requires a registered patient, because the patient's Guid is read without a null
            // check.
            var sessionSummaries = this._sessionManager.GetSessionsForPatient(this._patientRegistrationManager.RegisteredPatient.Guid);

            // StartsWith here is the culture-sensitive overload. For base "Scan-C", the titles
            // "Scan-C2", "Scan-C10" and "Scan-Cx" match.
            foreach (var sessionSummary in sessionSummaries.Where(sessionSummary => sessionSummary.Title.StartsWith(sessionName)))
            {
                // The rest after the base must parse as an int. In the example, 2 and 10 are
                // collected, "x" fails, and a title equal to the base leaves an empty rest that
                // also fails.
                if (int.TryParse(sessionSummary.Title.Substring(sessionName.Length, sessionSummary.Title.Length - sessionName.Length), out int parsedSessionNameNumber))
                {
                    usedSessionNumbers.Add(parsedSessionNameNumber);
                }
            }

            // Gives 0 when no title carries a number, so the first copy gets the number 1. In the
            // example above the result is 10.
            return usedSessionNumbers.DefaultIfEmpty(0).Max();
        }

        private bool TrySaveCurrentSessionAs()
        {
            var patient      = this._patientRegistrationManager.RegisteredPatient;
            var defaultTitle = this.CurrentSession as SessionSummaryDisplayViewModel;
            var session      = this.CurrentSessionModel;

            var sessionName = string.Empty;
            // The proposed dialog name is the current display name. Without one, the session title
            // resource is followed by the current time in brackets.
            if (!String.IsNullOrEmpty(defaultTitle?.SessionName))
            {
                sessionName = defaultTitle.SessionName;
            }
            else
            {
                sessionName = CommonResources.Title_Session + " [" + DateTime.Now.ToLongTimeString() + "]";
            }

            // These checks come after the proposed name is built, which only affects the text that
            // would have been offered.
            if (patient == null
                || defaultTitle == null
                || session == null)
            {
                return false;
            }

            // A session with no open workspace is treated as empty and is not offered for saving.
            if (session.OpenMediaWorkspaces.Any() == false)
            {
                // when current session has no open workspaces we cannot save it now, because it is empty.
                return false;
            }

            // A null result and a declined request both count as a cancel, and the method reports
            // false so that the caller restores the previous name.
            var saveResult = this._saveSessionInteractionHandler.AskForSave(SaveSessionDialogMode.SaveAs, patient.Guid, sessionName, true);
            if (saveResult == null)
            {
                return false;
            }
            else if (saveResult.SaveRequest == false)
            {
                return false;
            }
            else if (String.IsNullOrWhiteSpace(saveResult.Title))
            {
                this._sessionManager.SaveCurrentMediaSessionAsAnonymous();
            }
            else
            {
                this._sessionManager.SaveCurrentMediaSessionAs(saveResult.Title, saveResult.OverwriteExisting);
                // After a named save, the model captured before saving is set again as the
                // manager's current session.
                this._sessionManager.SetCurrentMediaSession(session);
            }

            // Asks WPF's CommandManager to raise RequerySuggested, so that command bindings
            // listening to it re-query CanExecute after the save.
            CommandManager.InvalidateRequerySuggested();

            return true;
        }

        private void TraceExecutionException(string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // The calling member name is supplied by CallerMemberName unless passed on explicitly,
            // so the log shows which command step failed.
            this._logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
            this._dialogService.ShowUserMessage(caption, message, OptionsIcon.Warning);
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // Generic fallback with the standard warning title and the exception's message
            // formatted into the warning text.
            this.TraceExecutionException(Resources.WarningMessageTitle, string.Format(Resources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }

        #endregion Workloads

        #region Command Method Pipeline

        /// <summary>
        /// Every command body runs through here, so a failure is logged and shown to the user
        /// instead of escaping into the command binding. callingMethodName becomes the Execute
        /// method, for example ExecuteRestoreCommand.
        /// </summary>
        private void ExecuteCommand(Action<object> action, object parameter, [CallerMemberName] string callingMethodName = null)
        {
            try
            {
                action(parameter);
            }
            catch (LockException ve)
            {
                // Lock conflicts are reported with the information title and a message built from
                // the lock state and the blocking locks, not with the generic error text.
                this.TraceExecutionException(Resources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage(ve.LockerValidationState, ve.BlockingLockInfos), ve, callingMethodName);
            }
            catch (Exception ex)
            {
                this.TraceExecutionException(ex, callingMethodName);
            }
        }

        #endregion

        #region Command implementations

        /// <inheritdoc cref="RestoreSessionCommand"/>
        private bool CanExecuteRestoreCommand(object parameter)
        {
            // Any exception during the check is logged and shown, and the result stays false.
            var result = false;
            try
            {
                // The XAML may pass either a raw summary or a display model. The two branches
                // apply the same rules in different ways.
                var mediaSessionSummary = parameter as MediaSessionSummary;

                if (mediaSessionSummary != null)
                {
                    // Anonymous sessions can never be restored from the gallery.
                    if (mediaSessionSummary.IsAnonymousSession == true)
                    {
                        result = false;
                    }
                    else
                    {
                        Guid? sessionGuid = this.CurrentSession?.MediaSessionSummary?.Guid;

                        if (sessionGuid == null)
                        {
                            result = true;
                        }
                        else
                        {
                            // With a raw summary, restoring is allowed only when its Guid differs
                            // from the displayed current session. For example, clicking the
                            // already open session's summary yields false.
                            result = mediaSessionSummary.Guid != sessionGuid.GetValueOrDefault();
                        }
                    }
                }
                else
                {
                    var session = parameter as SessionSummaryDisplayViewModel;

                    // Mostly unloading a patient
                    if (session == null)
                    {
                        result = false;
                    }
                    else if (session.MediaSessionSummary.IsAnonymousSession == true)
                    {
                        result = false;
                    }
                    else
                    {
                        // With a display model, the check compares instances. UpdateSessions
                        // re-matches CurrentSession to the listed instance with the same Guid, so
                        // the open session's own entry is excluded; the unlisted placeholder
                        // equals no entry, so every other named, non-anonymous entry can be
                        // restored.
                        result = session != this.CurrentSession;
                    }
                }
            }
            catch (Exception ex)
            {
                this.TraceExecutionException(ex);
            }

            return result;
        }

        /// <inheritdoc cref="RestoreSessionCommand"/>
        private void PerformRestoreCommand(object parameter)
        {
            // Checks again at execution time, because a command can be invoked without a fresh
            // CanExecute query.
            if (this.CanExecuteRestoreCommand(parameter) == false)
            {
                return;
            }

            // Cannot be null here, because the check above returns true only for the two parameter
            // types that this helper unwraps.
            var mediaSessionSummary = SessionGalleryViewModel.TryGetMediaSessionSummary(parameter);

            this._restoreSessionClientWorkflow.RestoreSession(mediaSessionSummary);
        }

        /// <inheritdoc cref="RestoreSessionCommand"/>
        private void ExecuteRestoreCommand(object parameter)
        {
            try
            {
                // ExecuteCommand already catches exceptions from the restore itself. The outer
                // catch only receives exceptions thrown while reporting such a failure.
                this.ExecuteCommand(this.PerformRestoreCommand, parameter);
            }
            catch (Exception ex)
            {
                this.TraceExecutionException(ex);
            }
        }

        /// <inheritdoc cref="SaveSessionCommand"/>
        private bool CanExecuteSaveCommand()
        {
            var result = false;
            try
            {
                // The checks run in order and the first match decides. A save at another station
                // blocks saving until HandlePropertyChanged sees a different session or none.
                if (this._sessionSavedByOtherStation)
                {
                    result = false;
                }
                else if (this._patientRegistrationManager.RegisteredPatient == null)
                {
                    result = false;
                }
                else if (this.CurrentSession == null)
                {
                    result = false;
                }
                else if (this.CurrentSession.HasSessionOrNameChanges == false)
                {
                    result = false;
                }
                else if (String.IsNullOrWhiteSpace(this.CurrentSession.SessionName))
                {
                    result = false;
                }
                else if (this.Sessions.Any(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.SessionName == this.CurrentSession.SessionName
                                                                             && sessionSummaryDisplayViewModel.MediaSessionSummary.Guid != this.CurrentSession.MediaSessionSummary?.Guid) == true)
                {
                    // another session with the same name already exists
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                this.TraceExecutionException(ex);
            }

            return result;
        }

        private void ExecuteSaveCommand()
        {
            // The body runs through ExecuteCommand with a null parameter, so lock conflicts and
            // other failures are reported instead of thrown.
            this.ExecuteCommand(this.PerformSaveCommand, null);
        }

        /// <inheritdoc cref="SaveSessionCopyCommand"/>
        private bool CanExecuteSaveCopyCommand()
        {
            bool result = false;
            try
            {
                var sessionSummaryDisplayViewModel = this.CurrentSession;
                    // Requires a patient, a valid current display model and an active workspace on
                    // the open session. Unlike CanExecuteSaveCommand, it does not read the
                    // other-station flag.
                    if (this._patientRegistrationManager.RegisteredPatient != null && sessionSummaryDisplayViewModel != null && sessionSummaryDisplayViewModel.IsValid)
                    {
                        var mediaSessionModel = this.CurrentSessionModel;
                        result = (mediaSessionModel != null ? mediaSessionModel.CurrentMediaWorkspace : null) != null;
                    }
                    else
                    {
                        result = false;
                    }
            }
            catch (Exception ex)
            {
                this.TraceExecutionException(ex);
            }

            return result;
        }

        /// <inheritdoc cref="SaveSessionCopyCommand"/>
        private void PerformSaveCopyCommand(object parameter)
        {
            // Checks again at execution time, because the command may be invoked without a fresh
            // check.
            if (this.CanExecuteSaveCopyCommand() == false)
            {
                return;
            }

            // Kept so that the name can be restored when the dialog is cancelled or saving fails.
            var previousSessionTitle = this.CurrentSession.SessionName;

            if (!String.IsNullOrEmpty(previousSessionTitle))
            {
                var suffix = "-" + CommonResources.Title_Session_Copy;

                // A name that already ends with the copy title, apart from trailing digits, is
                // only renumbered, so copies do not pile up suffixes. For example, "Scan-C3"
                // becomes "Scan-C4" when copies up to 3 exist; "Scan" instead becomes "Scan-C"
                // plus the next free number.
                if (RemoveTrailingNumber(this.CurrentSession.SessionName).EndsWith(CommonResources.Title_Session_Copy))
                {
                    this.CurrentSession.SessionName = GetValidMaxLengthSessionName(this.CurrentSession.SessionName, string.Empty);
                }
                else
                {
                    this.CurrentSession.SessionName = GetValidMaxLengthSessionName(this.CurrentSession.SessionName, suffix);
                }
            }

            bool result;
            // Holds the patient-close protection, with its explanatory text, for the whole dialog
            // and save. It is released when the using block ends, even if saving throws.
            using (this._patientClosable.EnterPatientCloseProtection(CommonResources.ToolTip_CanNotSignOffCurrentPatient))
            {
                result = TrySaveCurrentSessionAs();
            }

            // After a successful save the list is rebuilt so that it contains the copy,
            // CurrentSession is re-selected by the open model's Guid, and the session is marked as
            // unchanged.
            if (result)
            {
                this.UpdateSessions();

                this.CurrentSession = this.Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary.Guid == this.CurrentSessionModel.Guid);

                this.UpdateModificationState(false);
            }
            else
            {
                // Undoes the provisional copy name on a cancelled or failed save. An empty
                // previous title was never changed, so it is simply written back.
                this.CurrentSession.SessionName = previousSessionTitle;
            }
        }

        /// <inheritdoc cref="SaveSessionCopyCommand"/>
        private void ExecuteSaveCopyCommand()
        {
            // Shares the error handling of the other commands, and the copy ignores the command
            // parameter.
            this.ExecuteCommand(this.PerformSaveCopyCommand, null);
        }

        #endregion
    }
}
