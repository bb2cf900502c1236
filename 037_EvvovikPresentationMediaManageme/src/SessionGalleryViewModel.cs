/*
 * Presents a patient's saved media sessions as a gallery and backs its restore, save and
 * save-as-copy commands. Display view models are rebuilt from the model's session list whenever
 * that list changes, and are exposed through a lazily built collection view that filters, groups
 * and sorts them. Session manager, workspace, frame and persistence notifications all funnel into
 * code that re-selects the display entry matching the manager's current session and keeps its
 * HasChanges flag in step. A flag set when another station saves the open session disables saving
 * and supplies a tooltip. It is cleared once a different session becomes current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFramePropertyChangedEvents;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Converter;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;
using SirResourcesProperties = Evvovik.MediaManagement.Resources.Properties.Resources;

namespace Evvovik.Presentation.MediaManagement
{
    internal sealed partial class SessionGalleryViewModel : ViewModelBase<ISessionGalleryModel>, ISessionGalleryViewModel
    {
        /// <summary>
        /// Sort keys are property names of the display view model, so they can be handed directly
        /// to a SortDescription. LAST_MODIFIED also serves as the default sort.
        /// </summary>
        private const string LAST_MODIFIED = nameof(SessionSummaryDisplayViewModel.LastChanged);
        private const string CREATION_TIME = nameof(SessionSummaryDisplayViewModel.CreationTime);
        /// <summary>
        /// Upper bound on a generated copy title; GetValidMaxLengthSessionName shortens names until
        /// the numbered result fits.
        /// </summary>
        private const int MAX_LENGTH_SESSIONNAME = 350;

        /// <summary>
        /// Property changes carrying this name are ignored by HandleChange, so they never mark the
        /// current session as modified.
        /// </summary>
        private const string PROPERTY_NAME_INTERACTION = "Interaction";

        /// <summary>
        /// Maps each localized label shown to the user to the property name that is sorted on;
        /// SelectedSortItem holds the value side of an entry.
        /// </summary>
        private static readonly Dictionary<string, string> _predefinedLocalizedSortItems = new Dictionary<string, string>
        {
            { SirResourcesProperties.Label_SortCreated, CREATION_TIME },
            { SirResourcesProperties.Label_SortLastModified, LAST_MODIFIED }
        };

        /// <summary>
        /// Guards only the creation of the default collection view in SessionsView.
        /// </summary>
        private readonly object _lock = new object();

        private readonly ILogger _logger;

        private readonly IDialogService _dialogService;

        private readonly IOwsEventAggregator _eventAggregator;

        private readonly IImageRepository _imageRepository;

        private readonly IMediaSessionManager _sessionManager;

        private readonly IPatientManager _patientManager;

        private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;

        private readonly RestoreSessionClientWorkflow _restoreSessionClientWorkflow;

        private readonly IUIDispatcherContext _dispatcherContext;

        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.IMediaSessionIconRegistrar _mediaSessionIconRegistrar;

        private readonly IPatientClosable _patientClosable;

        private readonly SessionGroupNameConverter _converter = new SessionGroupNameConverter();

        /// <summary>
        /// Handle for the persistence notification registration; disposing it in Dispose ends
        /// delivery to HandlePersistanceChanged.
        /// </summary>
        private readonly IDisposable _sessionSavedCallBackHandle;

        private bool _isDisposed;

        private string _selectedSortItem;

        /// <summary>
        /// Set when another machine saved the open session; blocks CanExecuteSaveCommand and drives
        /// SaveSessionCommandToolTip until the current session switches.
        /// </summary>
        private bool _sessionSavedByOtherStation;
        private ICollectionView _sessionsView;
        private SessionSummaryDisplayViewModel _currentSession;

        public ObservableCollection<SessionSummaryDisplayViewModel> Sessions { get; } = new ObservableCollection<SessionSummaryDisplayViewModel>();

        public SessionGalleryViewModel(ILoggerService loggerService, IDialogService dialogService, IOwsEventAggregator eventAggregator,
            IImageRepository imageRepository, IMediaSessionManager sessionManager, IPatientManager patientManager, ISaveSessionInteractionHandler saveSessionInteractionHandler,
            RestoreSessionClientWorkflow restoreSessionClientWorkflow, IUIDispatcherContext dispatcherContext,
            VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.IMediaSessionIconRegistrar mediaSessionIconRegistrar, ICurrentMediaSessionHelper currentMediaSessionHelper,
            INotificationReceiver notificationReceiver, IPatientClosable patientClosable)
        {
            _logger = loggerService.GetLogger(GetType());
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            _imageRepository = imageRepository;
            _sessionManager = sessionManager;
            _patientManager = patientManager;
            _saveSessionInteractionHandler = saveSessionInteractionHandler;
            _restoreSessionClientWorkflow = restoreSessionClientWorkflow;
            _dispatcherContext = dispatcherContext;
            _mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            _patientClosable = patientClosable;
            RestoreSessionCommand = new OwsUICommand(ExecuteRestoreCommand, CanExecuteRestoreCommand);
            SaveSessionCommand = new OwsUICommand(ExecuteSaveCommand, CanExecuteSaveCommand);
            SaveSessionCopyCommand = new OwsUICommand(ExecuteSaveCopyCommand, CanExecuteSaveCopyCommand);

            // The session manager is optional here; without it no current-session tracking events
            // arrive, but Dispose checks the same condition before unsubscribing.
            if (_sessionManager != null)
            {
                _sessionManager.PropertyChanged += HandlePropertyChanged;
            }

            if (currentMediaSessionHelper != null)
            {
                // Weak subscription to every property of the helper, since an empty property name
                // matches all changes; each one is routed to HandleChange and may flag
                // modifications.
                PropertyChangedEventManager.AddHandler(currentMediaSessionHelper, HandleChange, string.Empty);
            }

            _sessionSavedCallBackHandle = notificationReceiver.RegisterFor<MediaSessionsPersistenceChangedNotification>(HandlePersistanceChanged);
            // Both events are handled on the publisher's thread, so these handlers may run off the
            // UI thread.
            _eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Subscribe(HandleCurrentWorkspaceChanged, OwsThreadOption.PublisherThread);
            _eventAggregator.GetEvent<MediaFramePropertyChangedEvent>().Subscribe(HandleChange, OwsThreadOption.PublisherThread);
            // Runs the current-session sync once so CurrentSession reflects the manager's state
            // before any event has fired.
            HandlePropertyChanged(null, null);
        }

        public IOwsUICommand RestoreSessionCommand { get; }

        public IOwsUICommand SaveSessionCommand { get; }

        public IOwsUICommand SaveSessionCopyCommand { get; }

        public ICollectionView SessionsView
        {
            get
            {
                // The view is created at most once under the lock; later callers return here
                // without touching filter, grouping or sort again.
                lock (_lock)
                {
                    if (_sessionsView != null)
                    {
                        return _sessionsView;
                    }

                    _sessionsView = CollectionViewSource.GetDefaultView(Sessions);
                }

                // Filter, grouping and sort are attached after the lock is released.
                // HandleSortChanged re-enters this getter, which by then returns the stored view
                // through the early exit.
                _sessionsView.Filter += HandleSessionFilter;
                // No property name is set, so each whole display view model goes to
                // SessionGroupNameConverter, whose group choice follows the UseLastChanged flag
                // set in HandleSortChanged.
                _sessionsView.GroupDescriptions.Add(new PropertyGroupDescription
                {
                    Converter = _converter
                });

                HandleSortChanged();

                return _sessionsView;
            }
        }

        public SessionSummaryDisplayViewModel CurrentSession
        {
            get
            {
                return _currentSession;
            }

            set
            {
                // Reassigning the same instance exits early, so the handler is not attached twice
                // and no change notification is raised.
                if (ReferenceEquals(_currentSession, value))
                {
                    return;
                }

                // The change handler is moved from the old selection to the new one, so only the
                // selected session's property changes reach HandleCurrentSessionPropertyChanged.
                if (_currentSession != null)
                {
                    _currentSession.PropertyChanged -= HandleCurrentSessionPropertyChanged;
                }

                _currentSession = value;

                if (_currentSession != null)
                {
                    _currentSession.PropertyChanged += HandleCurrentSessionPropertyChanged;
                }

                RaisePropertyChanged(nameof(CurrentSession));
            }
        }

        public IMediaSessionModel CurrentSessionModel
        {
            get { return _sessionManager.CurrentMediaSession; }
        }

        public IReadOnlyDictionary<string, string> LocalizedSortItems
        {
            get { return _predefinedLocalizedSortItems; }
        }

        public string SelectedSortItem
        {
            get
            {
                // An unset or blank selection falls back to LAST_MODIFIED through the setter,
                // which also triggers HandleSortChanged.
                if (_selectedSortItem.IsNullOrWhiteSpace())
                {
                    SelectedSortItem = LAST_MODIFIED;
                }
                return _selectedSortItem;
            }
            set
            {

                // HandleSortChanged is passed as the callback, so choosing a different sort key
                // re-sorts the view.
                CompareSetRaiseProperty(ref _selectedSortItem, value, () => SelectedSortItem, HandleSortChanged);
            }
        }

        public string SaveSessionCommandToolTip
        {
            get
            {
                return _sessionSavedByOtherStation
                    ? Sidexis.Common.Resources.Properties.Resources.ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation
                    : string.Empty;
            }
        }

        public void UpdateModificationState(bool isModified)
        {
            // Without a selected display entry there is nothing to flag, so modification reports
            // are dropped.
            if (CurrentSession == null)
            {
                return;
            }

            CurrentSession.HasChanges = isModified;
        }

        protected override void ModelChanged(ISessionGalleryModel oldModel, ISessionGalleryModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            if (oldModel != null)
            {
                // The collection handler moves from the old model to the new one, so only the
                // active model's session list triggers a rebuild.
                oldModel.Sessions.CollectionChanged -= HandleSessionsChanged;
            }

            if (newModel != null)
            {
                newModel.Sessions.CollectionChanged += HandleSessionsChanged;
            }

            // Rebuilds immediately, so swapping models, or clearing to null, also refreshes or
            // empties Sessions.
            HandleSessionsChanged(this, null);
        }

        protected override void Dispose(bool isDisposing)
        {
            // The guard keeps unsubscription and handle disposal to a single run, while
            // base.Dispose is still called each time.
            if (!_isDisposed)
            {
                _eventAggregator.GetEvent<MediaFramePropertyChangedEvent>().Unsubscribe(HandleChange);
                _eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Unsubscribe(HandleCurrentWorkspaceChanged);
                _sessionSavedCallBackHandle.Dispose();
                if (_sessionManager != null)
                {
                    _sessionManager.PropertyChanged -= HandlePropertyChanged;
                }
                _isDisposed = true;
            }

            base.Dispose(isDisposing);
        }

        private static MediaSessionSummary TryGetMediaSessionSummary(object parameter)
        {
            // Accepts either a raw summary or a display view model wrapping one; any other
            // parameter, including null, yields null.
            return (parameter as MediaSessionSummary) ?? (parameter as SessionSummaryDisplayViewModel)?.MediaSessionSummary;
        }

        private void HandlePersistanceChanged(MediaSessionsPersistenceChangedNotification notification)
        {
            // Notifications for other patients are ignored, as is any arriving while no patient is
            // open.
            if (_patientManager.CurrentPatientModel == null || notification == null || _patientManager.CurrentPatientModel.Guid != notification.PatientGuid)
            {
                return;
            }

            var currentSessionGuid = CurrentSessionModel?.Guid ?? Guid.Empty;
            // The save lock-out applies only when the flag is not already set, the change affects
            // functionality, the changed session is the open one, and it was saved from another
            // machine name. An empty current session GUID never matches.
            if (!_sessionSavedByOtherStation && notification.AffectsAvailableFunctionality && currentSessionGuid != Guid.Empty && currentSessionGuid == notification.SessionGuid &&
                Environment.MachineName != notification.ClientName)
            {
                _sessionSavedByOtherStation = true;
                RaisePropertyChanged(nameof(SaveSessionCommandToolTip));
            }

            // The session list is reloaded on the UI thread, because reloading changes collections
            // that the view binds to.
            if (_dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.BeginInvoke(() => Model.UpdateSessions());
            }
            else
            {
                Model.UpdateSessions();
            }
        }

        private void HandleChange(MediaFramePropertyChangedEventEventArgs eventArgs)
        {
            // Frame property events are adapted to the PropertyChanged overload; a null event
            // yields an empty name, which still counts as a modification.
            HandleChange(this, new PropertyChangedEventArgs(eventArgs?.PropertyName ?? string.Empty));
        }

        private void HandleChange(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Change reports count only while both a current session model and its display entry
            // exist.
            if (CurrentSessionModel == null || CurrentSession == null)
            {
                return;
            }

            if (eventArgs?.PropertyName == PROPERTY_NAME_INTERACTION)
            {
                return;
            }

            UpdateModificationState(true);
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Consumers of CurrentSessionModel are notified first, because the manager's current
            // session may have changed.
            RaisePropertyChanged(nameof(CurrentSessionModel));

            var currentSessionGuid = CurrentSession?.MediaSessionSummary?.Guid ?? Guid.Empty;
            var modelSessionGuid = CurrentSessionModel?.Guid ?? Guid.Empty;
            // An empty model GUID counts as different, so closing the session also lifts the
            // other-station lock-out.
            var sessionIsDifferent = currentSessionGuid != modelSessionGuid || modelSessionGuid == Guid.Empty;
            if (_sessionSavedByOtherStation && sessionIsDifferent)
            {
                _sessionSavedByOtherStation = false;
                RaisePropertyChanged(nameof(SaveSessionCommandToolTip));
            }

            // Without a current session or patient the gallery selects nothing.
            if (CurrentSessionModel == null || _patientManager.CurrentPatientModel == null)
            {
                CurrentSession = null;
                return;
            }

            // Prefers the existing gallery entry with the same GUID, so the selection is the
            // instance shown in the list.
            CurrentSession = Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary.Guid == CurrentSessionModel.Guid);
            if (CurrentSession != null)
            {
                return;
            }

            // No saved entry exists yet, for example for a new unsaved session. A placeholder
            // summary is built from the live model, using its creation timestamp for all three
            // time fields and an empty preview path.
            var mediaWorkspaceSummaries = CurrentSessionModel.OpenMediaWorkspaces.Select(mediaWorkspaceModel => new MediaWorkspaceSummary(mediaWorkspaceModel.LogicalTypeName)).ToList();
            var mediaSessionSummary = new MediaSessionSummary(CurrentSessionModel.Guid, _patientManager.CurrentPatientModel.Guid, CurrentSessionModel.Title, CurrentSessionModel.IsAnonymous, CurrentSessionModel.CreationTimeStamp, CurrentSessionModel.CreationTimeStamp, CurrentSessionModel.CreationTimeStamp, string.Empty, mediaWorkspaceSummaries);
            CurrentSession = new SessionSummaryDisplayViewModel(mediaSessionSummary, _mediaSessionIconRegistrar, _sessionManager);
        }

        private bool HandleSessionFilter(object item)
        {
            var sessionSummaryDisplayViewModel = item as SessionSummaryDisplayViewModel;
            // Entries without a non-blank name are hidden from the view, and so is any item that
            // is not a display view model.
            return !string.IsNullOrWhiteSpace(sessionSummaryDisplayViewModel?.SessionName);
        }

        private void HandleSessionsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Any change to the model's list, whatever its kind, rebuilds every display entry from
            // scratch instead of applying the change incrementally.
            Sessions.Clear();
            if (Model != null)
            {
                Sessions.AddRange(Model.Sessions.Select(sessionSummary => new SessionSummaryDisplayViewModel(sessionSummary, _mediaSessionIconRegistrar, _sessionManager)));
            }

            foreach (var sessionGalleryModel in Sessions)
            {
                // Each preview image is loaded from the repository using the path stored in the
                // summary.
                sessionGalleryModel.PreviewImage = _imageRepository.GetPreviewImage(sessionGalleryModel.MediaSessionSummary.PreviewFilePath);
            }

            // The old entries were replaced, so the current session is matched again against the
            // new instances.
            HandlePropertyChanged(this, new PropertyChangedEventArgs("Sessions"));
        }

        private void HandleSortChanged()
        {
            // Exactly one descending sort on the selected property remains. For example, choosing
            // CreationTime lists the newest created sessions first.
            SessionsView.SortDescriptions.Clear();

            var overviewSortDescription = new SortDescription
            {
                Direction = ListSortDirection.Descending,
                PropertyName = SelectedSortItem
            };

            // The grouping converter is told which timestamp drives the sort, so group headings
            // follow the same field.
            _converter.UseLastChanged = SelectedSortItem == LAST_MODIFIED;
            SessionsView.SortDescriptions.Add(overviewSortDescription);
            SessionsView.Refresh();
        }

        private void HandleCurrentWorkspaceChanged(CurrentMediaWorkspaceChangedEventArgs eventArgs)
        {
            if (CurrentSessionModel == null || CurrentSession == null)
            {
                return;
            }

            // A workspace switch re-derives the flag from the manager, so it can also reset
            // HasChanges to false when the session is saved.
            CurrentSession.HasChanges = !_sessionManager.IsCurrentSessionSaved;
        }

        private string GetValidMaxLengthSessionName(string currentSessionName, string suffix)
        {
            // Repeats until the numbered title fits MAX_LENGTH_SESSIONNAME. For prefix P with
            // existing titles P2 and P7 the result is P8. An empty suffix renumbers the name after
            // stripping its trailing digits.
            string result = currentSessionName;
            bool validSessionTitle = false;
            while (!validSessionTitle)
            {
                string sessionName = string.IsNullOrEmpty(suffix) ? RemoveTrailingNumber(currentSessionName) : currentSessionName + suffix;
                int maxUsedNumber = GetLastUsedSessionNameNumber(sessionName);
                result = sessionName + (maxUsedNumber + 1);
                if (result.Length <= MAX_LENGTH_SESSIONNAME)
                {
                    validSessionTitle = true;
                }
                else
                {
                    // When the title is too long, it is cut so that suffix plus number fit. For
                    // example, a 349-character name with a 2-character suffix and number 1 gives
                    // 352 characters, so the name is cut to 347 characters and the suffix and
                    // number appended, making 350. The next pass strips the number and recomputes
                    // it with an empty suffix.
                    currentSessionName = ShortenStringToValidLength(result, suffix + (maxUsedNumber + 1), MAX_LENGTH_SESSIONNAME);
                    suffix = string.Empty;
                }
            }
            return result;
        }

        private string RemoveTrailingNumber(string currentSessionName)
        {
            // Matches only the final run of digits, so "Scan12" becomes "Scan", while digits
            // inside the name are kept.
            Regex r = new Regex(@"\d+$");
            return r.Replace(currentSessionName, string.Empty);
        }

        private string ShortenStringToValidLength(string toCheck, string stringToAdd, int maxLength)
        {
            // Keeps as many leading characters as leave room for stringToAdd. If the text already
            // fits, it is returned unshortened with stringToAdd appended.
            int maxLengthShortedPart = maxLength - stringToAdd.Length;
            if (maxLengthShortedPart <= toCheck.Length)
            {
                return toCheck.Substring(0, maxLengthShortedPart) + stringToAdd;
            }
            return toCheck + stringToAdd;
        }

        private int GetLastUsedSessionNameNumber(string sessionName)
        {
            // Scans all of the current patient's sessions. Only titles that start with the prefix
            // and continue with text int.TryParse accepts are counted. A title equal to the prefix
            // is skipped.
            var mediaSessionSummaries = _sessionManager.GetSessionsForPatient(_patientManager.CurrentPatientModel.Guid);
            var numbers = new List<int>();
            foreach (var sessionSummary in mediaSessionSummaries.Where(sessionSummary => sessionSummary.Title.StartsWith(sessionName)))
            {
                int number;

                if (int.TryParse(sessionSummary.Title.Substring(sessionName.Length, sessionSummary.Title.Length - sessionName.Length), out number))
                    numbers.Add(number);
            }
            // With no numbered match the result is 0, so the first generated title ends in 1.
            return numbers.DefaultIfEmpty(0).Max();
        }

        private bool TrySaveCurrentSessionAs()
        {
            var patientModel = _patientManager.CurrentPatientModel;
            var currentSessionDisplayViewModel = CurrentSession;
            var currentSessionModel = CurrentSessionModel;
            // A save-as needs a selected entry, a live session, an open patient and at least one
            // open workspace; otherwise nothing is asked or saved.
            if (currentSessionDisplayViewModel == null || currentSessionModel == null || patientModel == null || !currentSessionModel.OpenMediaWorkspaces.Any())
            {
                return false;
            }

            var sessionName = currentSessionDisplayViewModel.SessionName;

            if (string.IsNullOrEmpty(sessionName))
            {
                // A nameless session is offered a default name built from the localized session
                // title plus the current time.
                sessionName = $"{Sidexis.Common.Resources.Properties.Resources.Title_Session} [{DateTime.Now.ToLongTimeString()}]";
            }

            var saveDecision = _saveSessionInteractionHandler.AskForSave(SaveSessionDialogMode.BeforeFinishMedia, patientModel.Guid, sessionName, true);
            if (saveDecision == null || !saveDecision.SaveRequest)
            {
                // User canceled or declined
                return false;
            }

            // A blank title chosen in the dialog saves the session anonymously. Otherwise it is
            // saved under the title, with the dialog's overwrite choice, and the model captured
            // earlier is made current again.
            if (string.IsNullOrWhiteSpace(saveDecision.Title))
            {
                _sessionManager.SaveCurrentMediaSessionAsAnonymous();
            }
            else
            {
                _sessionManager.SaveCurrentMediaSessionAs(saveDecision.Title, saveDecision.OverwriteExisting);
                _sessionManager.SetCurrentMediaSession(currentSessionModel);
            }

            // Asks WPF to re-evaluate every command's CanExecute, since saving changes which
            // commands are allowed.
            CommandManager.InvalidateRequerySuggested();

            return true;
        }

        /// <summary>
        /// Logs a warning naming the failing command method and shows the given caption and message
        /// to the user.
        /// </summary>
        private void TraceExecutionException(string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
            _dialogService.ShowUserMessage(caption, message);
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // Generic variant that wraps the exception message in the standard warning text.
            TraceExecutionException(BasicResources.WarningMessageTitle, string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }

        /// <summary>
        /// Shared wrapper for command bodies. CallerMemberName records the Execute method that
        /// called it, so logs name the command. A LockException gets a lock-specific info message;
        /// any other exception gets the generic warning.
        /// </summary>
        private void ExecuteCommand(Action<object> action, object parameter, [CallerMemberName] string callingMethodName = null)
        {
            try
            {
                action.Invoke(parameter);
            }
            catch (LockException lockException)
            {
                TraceExecutionException(BasicResources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, lockException.BlockingLockInfos), lockException, callingMethodName);
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception, callingMethodName);
            }
        }

        private bool CanExecuteRestoreCommand(object parameter)
        {
            try
            {
                var mediaSessionSummary = parameter as MediaSessionSummary;

                if (mediaSessionSummary != null)
                {
                    // Anonymous sessions are never restorable, and neither is the session already
                    // current, compared by GUID for raw summaries and by reference for display
                    // entries.
                    return !mediaSessionSummary.IsAnonymousSession && CurrentSession?.MediaSessionSummary?.Guid != mediaSessionSummary.Guid;
                }

                var sessionSummaryDisplayViewModel = parameter as SessionSummaryDisplayViewModel;
                return sessionSummaryDisplayViewModel != null && !sessionSummaryDisplayViewModel.MediaSessionSummary.IsAnonymousSession && !ReferenceEquals(sessionSummaryDisplayViewModel, CurrentSession);
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
                return false;
            }
        }

        private void PerformRestoreCommand(object parameter)
        {
            // Re-checks the guard, since Execute can be reached without a prior CanExecute query.
            if (!CanExecuteRestoreCommand(parameter))
            {
                return;
            }
            var mediaSessionSummary = TryGetMediaSessionSummary(parameter);
            _restoreSessionClientWorkflow.RestoreSession(mediaSessionSummary);
        }

        private void ExecuteRestoreCommand(object parameter)
        {
            try
            {
                // ExecuteCommand already reports exceptions; this outer catch handles anything
                // thrown while reporting them.
                ExecuteCommand(PerformRestoreCommand, parameter);
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
            }
        }

        private bool CanExecuteSaveCommand()
        {
            try
            {
                // Saving requires no other-station lock-out, an open patient, a named current
                // entry with session or name changes, and no other gallery entry with the same
                // name and a different GUID.
                return !_sessionSavedByOtherStation && _patientManager.CurrentPatientModel != null && CurrentSession != null && CurrentSession.HasSessionOrNameChanges
                       && !string.IsNullOrWhiteSpace(CurrentSession.SessionName) && !Sessions.Any(sessionSummaryDisplayViewModel => (sessionSummaryDisplayViewModel.SessionName == CurrentSession.SessionName)
                                                                                                                        && sessionSummaryDisplayViewModel.MediaSessionSummary.Guid != (CurrentSession.MediaSessionSummary?.Guid));
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
                return false;
            }
        }

        private void PerformSaveCommand(object parameter)
        {
            if (!CanExecuteSaveCommand())
            {
                return;
            }
            (CurrentSessionModel.CurrentMediaWorkspace as SidexisMediaWorkspaceBase)?.SetInteraction(new NoSpecificInteraction());

            _sessionManager.SaveCurrentMediaSession();

            // A display entry without a summary is replaced by the gallery entry with the current
            // session's GUID, if the list now has one.
            if (CurrentSession.MediaSessionSummary == null)
            {
                var sessionGalleryModel = Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary.Guid == CurrentSessionModel.Guid);
                CurrentSession = sessionGalleryModel;
            }

            // The flag is cleared last, so the session ends up unmodified after saving.
            UpdateModificationState(false);
        }

        private void ExecuteSaveCommand()
        {
            ExecuteCommand(PerformSaveCommand, null);
        }

        private bool CanExecuteSaveCopyCommand()
        {
            try
            {
                var sessionGalleryViewModel = CurrentSession;
                // Copying needs an open patient, a valid current entry and an active workspace in
                // the live session.
                return _patientManager.CurrentPatientModel != null && sessionGalleryViewModel != null && sessionGalleryViewModel.IsValid && CurrentSessionModel?.CurrentMediaWorkspace != null;
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
                return false;
            }
        }

        private void PerformSaveCopyCommand(object parameter)
        {
            if (!CanExecuteSaveCopyCommand())
            {
                return;
            }

            // The displayed title is kept so it can be restored when the save-as does not go
            // ahead.
            var currentDisplayTitle = CurrentSession.SessionName;
            // Appends a number to the session's title, because most of the time new elements (images, measurements) are "automatically" created.
            // This also ensures, that the session's title is unique, so that a session can be silently saved without overwriting/deleting any session.
            // RemoveTrailingNumber removes the no from the original title, this way the title would always only have 1 number at the end, otherwise it would add a number again and again
            
            if (!string.IsNullOrEmpty(currentDisplayTitle))
            {
                // Checks for max number of letters. If max number is reached, cut off letters from string to make > space for suffix.
                var titleWithoutNumber = RemoveTrailingNumber(CurrentSession.SessionName);
                // A title already ending in the copy word, after trailing digits are stripped, is
                // only renumbered; any other title gets "-" plus the copy word, then a number.
                var suffix = $"-{Sidexis.Common.Resources.Properties.Resources.Title_Session_Copy}";
                CurrentSession.SessionName = titleWithoutNumber.EndsWith(Sidexis.Common.Resources.Properties.Resources.Title_Session_Copy)
                    ? GetValidMaxLengthSessionName(CurrentSession.SessionName, string.Empty)
                    : GetValidMaxLengthSessionName(CurrentSession.SessionName, suffix);
            }

            bool result;
            // While the save dialog and save run, closing the current patient is blocked, with the
            // tooltip giving the reason; the protection ends when the using block exits.
            using (_patientClosable.EnterPatientCloseProtection(Sidexis.Common.Resources.Properties.Resources.ToolTip_CanNotSignOffCurrentPatient))
            {
                result = TrySaveCurrentSessionAs();
            }

            if (result)
            {
                // After a successful copy, the selection moves to the gallery entry for the
                // now-current session and is marked unmodified.
                var sessionGalleryModel = Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary.Guid == CurrentSessionModel.Guid);
                CurrentSession = sessionGalleryModel;
                UpdateModificationState(false);
            }
            else
            {
                // On cancel or failure, the generated copy title is reverted to what the user had.
                CurrentSession.SessionName = currentDisplayTitle;
            }
        }

        private void ExecuteSaveCopyCommand()
        {
            ExecuteCommand(PerformSaveCopyCommand, null);
        }
    }
}
