/*
 * Keeps a navigation list of the current media session's open workspaces, limited to those whose
 * logical category is "Evvovik", and ties selection in that list to the session's current
 * workspace. Session-changed and workspace-changed events arrive on background threads and are
 * marshalled to the UI dispatcher, where the item collection is rebuilt and a selection is chosen.
 * Change notifications on the session's OpenMediaWorkspaces trigger the same rebuild. Selecting an
 * item makes its model the session's current workspace and runs the show-workspace workflow,
 * except while a workspace-changed event is being applied. Closing an item removes its workspace
 * from the session and moves the selection to the previous item, and saving goes through a dialog
 * under a lock shared by all instances.
 */
namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
 using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
 using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
 using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
 using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
 using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
 using VelnoLin.Business.PatientManagement.Contracts;
 using VelnoLin.Fundamentals.Logging.Contracts;
 using VelnoLin.Presentation.Common;
 using VelnoLin.Presentation.Common.Commands;
 using VelnoLin.Tools;
 using VelnoLin.Tools.ActionQuery;
 using VelnoLin.Tools.EventArguments;
 using VelnoLin.Tools.Extensions;
 using VelnoLin.Tools.Extensions.Events;
 using VelnoLin.Tools.Extensions.Events.Contracts;
 using VelnoLin.Tools.Extensions.Media;
 using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
 using VelnoLin.Tools.Extensions.Threading.Contracts;
 using VelnoLin.Tools.Types;
 using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
 using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
 using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
 using System;
 using System.Collections.Generic;
 using System.Collections.ObjectModel;
 using System.ComponentModel;
 using System.Globalization;
 using System.Linq;
 using System.Threading;
 using System.Windows.Input;

 public class MediaWorkspaceNavigationViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Shared by every instance of this class, so saves started from any navigation view model
        /// run one after another.
        /// </summary>
        private static readonly object _staticLock;

        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly ObservableCollection<MediaWorkspaceNavigationItemViewModel> _items;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IMediaWorkspaceNavigationRegistrar _mediaWorkspaceNavigationRestistrar;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private readonly ILogger _logger;
        private readonly OwsWeakEventSubscriptionManager _globalEventSubscriptionManager;
        private bool _isOpen;
        private MediaWorkspaceNavigationItemViewModel _selectedItem;
        /// <summary>
        /// The session whose OpenMediaWorkspaces is being watched, kept so the listener can be
        /// detached from it when another session becomes current.
        /// </summary>
        private IMediaSessionModel _currentSessionModel;
        private ICommand _closeCommand;
        /// <summary>
        /// Set while a workspace-changed event updates SelectedItem, so the setter skips
        /// ViewCurrentItem, which would otherwise assign the current workspace again and rerun the
        /// show workflow.
        /// </summary>
        private bool _doNotShowWorkspaceOnChangeHack;

        #endregion

        #region constructors

        public MediaWorkspaceNavigationViewModel(IOwsEventAggregator eventAggregator,
            IMediaSessionManager mediaSessionManager,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            IUIDispatcherContext dispatcherContext,
            IMediaWorkspaceNavigationRegistrar navigationRegistrar,
            ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow,
            ILoggerService loggerSvc, IPatientRegistrationManager patientRegistrationManager,
            ISaveSessionInteractionHandler saveSessionInteractionHandler)
        {
            this._eventAggregator = eventAggregator;
            this._mediaSessionManager = mediaSessionManager;
            this._notifyPropertyChangedListener = notifyPropertyChangedListener;
            this._dispatcherContext = dispatcherContext;
            this._mediaWorkspaceNavigationRestistrar = navigationRegistrar;
            this._showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            this._logger = loggerSvc.GetLogger(this.GetType());
            this._patientRegistrationManager = patientRegistrationManager;
            this._saveSessionInteractionHandler = saveSessionInteractionHandler;
            // The list is filled once here from the current session; the call at the end of the
            // constructor clears and rebuilds it through the dispatcher.
            this._items =
                new ObservableCollection<MediaWorkspaceNavigationItemViewModel>(
                    this.GetCurrentMediaWorkspaceNavigationItemViewModel());

            #region Global event references

            // Holds only the MediaMovedEvent subscription made in
            // RegisterForGlobalNotificationsAndEventsAsync; it is disposed after unsubscribing.
            this._globalEventSubscriptionManager = new OwsWeakEventSubscriptionManager(this, eventAggregator);

            // Listen to the CurrentMediaSessionChanged.
            eventAggregator.GetEvent<SessionEvents.CurrentMediaSessionChangedEvent>()
                            .Subscribe(this.ObserveCurrentMediaSession, OwsThreadOption.BackgroundThread);

            // Listen to the CurrentMediaWorkspaceChanged Event.
            eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>()
                            .Subscribe(this.ObserveCurrentWorkspaceChanged, OwsThreadOption.BackgroundThread);

            // Listen to the MediaSessionTitleChanged Event.
            eventAggregator.GetEvent<SessionEvents.MediaSessionTitleChangedEvent>()
                            .Subscribe(this.OnSessionTitleChanged, OwsThreadOption.PublisherThread);

            #endregion

            // Call first async method.
            this.RegisterForGlobalNotificationsAndEventsAsync();

            // The command passes false, so saving from it always shows the save-as dialog.
            this.SaveSessionCommand = new OwsUICommand(_ => this.TrySaveCurrentSession(false));

            // Runs the session observer directly for the session that was already current before
            // the subscriptions existed, attaching the listener and choosing an initial selection.
            this.ObserveCurrentMediaSession(this._mediaSessionManager.CurrentMediaSession);
        }

        #endregion

        #region events

        /// <summary>
        /// Fired when the current session has been saved and potentially the name has been
        /// changed by the user.
        /// </summary>
        public event Action CurrentSessionSaved = () => { };

        #endregion

        #region methods

        #region public methods
        
        /// <summary>
        /// Saves the current session, showing a dialog for its title if needed.
        /// </summary>
        /// <param name="askOnlyIfNotExists">
        /// Shows a dialog only if the session is not already saved.
        /// </param>
        public void TrySaveCurrentSession(bool askOnlyIfNotExists)
        {
            // Tracked so the finally block requeries command states only after a save really
            // happened, including the in-place save that returns early.
            var saved = false;
            try
            {
                // Every step up to the save runs under the static lock, so two saves never ask or
                // write at the same time.
                lock (_staticLock)
                {
                    var session = this._mediaSessionManager.CurrentMediaSession;
                    var patient = this._patientRegistrationManager.RegisteredPatient;
                    // When true and the session is already stored as a non-anonymous session of
                    // the registered patient, it is saved in place with no dialog.
                    if (askOnlyIfNotExists)
                    {
                        var patientId = patient.Guid;
                        if (this._mediaSessionManager.GetSessionsForPatient(patientId).Any(sessionSummary =>
                                !sessionSummary.IsAnonymousSession && sessionSummary.Guid.Equals(session.Guid)))
                        {
                            this._mediaSessionManager.SaveCurrentMediaSession();
                            this.CurrentSessionSaved?.Invoke();
                            saved = true;
                            return;
                        }
                    }

                    var sessionTitle = session.Title;

                    // An untitled session is offered the localized session title followed by the
                    // current long time in brackets, such as "<title> [10:15:02]".
                    if (string.IsNullOrEmpty(sessionTitle))
                    {
                        sessionTitle = Evvovik.MediaWorkspaceNavigation.Resources.Properties.Resources.Title_Session
                                       + @" [" + DateTime.Now.ToLongTimeString() + @"]";
                    }

                    var saveSessionDialogResult = this._saveSessionInteractionHandler.AskForSave(
                     SaveSessionDialogMode.SaveAs,
                     patient.Guid,
                     sessionTitle,
                     false);
                    // A null result and a result without SaveRequest both mean the user cancelled,
                    // so nothing is saved, saved stays false and CurrentSessionSaved is not
                    // raised.
                    if (saveSessionDialogResult == null)
                    {
                        return;
                    }

                    if (!saveSessionDialogResult.SaveRequest)
                    {
                        return;
                    }

                    // The title and overwrite choice come from the dialog, not from the suggested
                    // title.
                    this._mediaSessionManager.SaveCurrentMediaSessionAs(
                     saveSessionDialogResult.Title,
                     saveSessionDialogResult.OverwriteExisting);

                    this.CurrentSessionSaved?.Invoke();
                    saved = true;
                }
            }
            finally
            {
                if (saved)
                {
                    // Makes WPF re-evaluate CanExecute on commands, so close buttons and similar
                    // states reflect the saved session.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        #endregion

        #region IsOpen
        public bool IsOpen
        {
            get { return this._isOpen; }
            set
            {
                this.CompareSetRaiseProperty(ref this._isOpen, value, () => this.IsOpen);
            }
        }

        #endregion
        #region Items
        /// <summary>
        /// Exposes the same ObservableCollection instance typed as IEnumerable, so bound views see
        /// its changes while callers cannot add or remove items.
        /// </summary>
        public IEnumerable<MediaWorkspaceNavigationItemViewModel> Items => this._items;

        #endregion

        #region SelectedItem
        public MediaWorkspaceNavigationItemViewModel SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                // The change action shows the newly selected workspace unless
                // _doNotShowWorkspaceOnChangeHack is set. TryUpdateSelectedItem, also passed here,
                // replaces a null selection with the last item when the list has any items.
                this.CompareSetRaiseProperty(
                 ref this._selectedItem,
                 value,
                 null,
                 () =>
                 {
                    if (this._doNotShowWorkspaceOnChangeHack)
                    {
                       return;
                    }

                    ViewCurrentItem(value);
                 },
                 () => this.SelectedItem,
                 this.TryUpdateSelectedItem,
                 this);
            }
        }
        #endregion

        #region CloseCommand
        /// <summary>
        /// Created on first access and then cached. CanCloseItem is the can-execute check and also
        /// writes the item's close state and tooltip.
        /// </summary>
        public ICommand CloseItemCommand =>
            this._closeCommand
            ?? (this._closeCommand =
                    new OwsUICommand<MediaWorkspaceNavigationItemViewModel>(this.CloseItem, this.CanCloseItem));

        #endregion

        #region Title
        public string Title
        {
            get
            {
                // With three listed workspaces the result is the label followed by " (3)". With
                // none it is the bare label. The count is formatted with the invariant culture.
                string title = Evvovik.MediaWorkspaceNavigation.Resources.Properties.Resources.Label_SessionWorkspaces;
                if (this._items.Count != 0)
                {
                    string titleOfWorkspaces = this._items.Count.ToString(CultureInfo.InvariantCulture);
                    return title + $@" ({titleOfWorkspaces})";
                }

                return title;
            }
        }

        #endregion

        public ICommand SaveSessionCommand { get; }

        #region IDisposable implementation
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            if (isDisposing)
            {
                // Each handler subscribed in the constructor is removed here, so events no longer
                // reach a disposed instance.
                this._eventAggregator.GetEvent<SessionEvents.CurrentMediaSessionChangedEvent>()
                                      .Unsubscribe(this.ObserveCurrentMediaSession);
                this._eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>()
                                      .Unsubscribe(this.ObserveCurrentWorkspaceChanged);
                this._eventAggregator.GetEvent<SessionEvents.MediaSessionTitleChangedEvent>()
                    .Unsubscribe(this.OnSessionTitleChanged);

                this._notifyPropertyChangedListener.Detach(this._mediaSessionManager.CurrentMediaSession);

                // Unregister to Global Notifications
                this.UnregisterFromGlobalNotificationsAndEventsAsync();

                this._items.Clear();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds one list item for a workspace, taking its icon from the registrar's description
        /// set for the workspace's logical type name.
        /// </summary>
        private MediaWorkspaceNavigationItemViewModel CreateMediaWorkspaceNavigationItemViewModel(
         IMediaWorkspaceModel mediaWorkspaceModel)
        {

            // Get uiDescriptionSet from WorkspaceNavigationRegistrar
            var uiDescriptionSet =
                this._mediaWorkspaceNavigationRestistrar.GetUiDescriptionSet(mediaWorkspaceModel.LogicalTypeName);

            // Default light-desk icon, used when the registrar returns no description set or one
            // with an empty icon key.
            var iconResourceKey = @"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/" +
                                  @"IconLightdesk.png";
            if (uiDescriptionSet != null)
            {
                if (uiDescriptionSet.IconResourceKey.IsNotNullOrEmpty())
                {
                    iconResourceKey = uiDescriptionSet.IconResourceKey;
                }
            }

            // The key must form an absolute URI; otherwise the Uri constructor throws
            // UriFormatException and the item is not created.
            return new MediaWorkspaceNavigationItemViewModel(mediaWorkspaceModel, new Uri(iconResourceKey));
        }

        private void ObserveCurrentMediaSession(OwsValueChangedEventArgs<IMediaSessionModel> args)
        {
           this.ObserveCurrentMediaSession(args.NewValue);
        }

        /// <summary>
        /// Runs on the UI dispatcher: detaches from the previous session, clears the list, then
        /// attaches to the new session, rebuilds the list and picks a selection.
        /// </summary>
        private void ObserveCurrentMediaSession(IMediaSessionModel newValue)
        {
            this._dispatcherContext.Invoke(() =>
            {
                if (this._currentSessionModel != null)
                {
                    this._notifyPropertyChangedListener.Detach(this._currentSessionModel);
                }

                // Cleared before the null check, so when no session is current the list is left
                // empty.
                this._items.Clear();

                this._currentSessionModel = newValue;
                if (this._currentSessionModel == null)
                {
                    return;
                }

                // Any change to the session's OpenMediaWorkspaces calls UpdateItems, which
                // rebuilds the list.
                this._notifyPropertyChangedListener.Attach(
                 this._currentSessionModel,
                 mediaSessionModel => mediaSessionModel.OpenMediaWorkspaces,
                 this.UpdateItems);

                this.UpdateItems();

                // If the old selection is not in the rebuilt list, an item whose model has the
                // same Key is chosen. For example, a selected workspace with key K stays selected
                // after a rebuild as long as some listed workspace still has key K.
                if (this.SelectedItem != null)
                {
                    if (!this.Items.Contains(this.SelectedItem))
                    {
                        this.SelectedItem =
                            this.Items.FirstOrDefault(x => x.Model?.Key == this.SelectedItem.Model?.Key);
                    }
                }
                else
                {
                    this.SelectedItem = this.Items.FirstOrDefault();
                }

                // Catches the case where no item matched the old key, so the first item is
                // selected instead.
                if (this.SelectedItem == null)
                {
                    this.SelectedItem = this.Items.FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Handles the event from a background thread. The flag wraps the dispatcher call, so the
        /// selection follows the session's current workspace without showing it again.
        /// </summary>
        private void ObserveCurrentWorkspaceChanged(OwsValueChangedEventArgs<IMediaWorkspaceModel> args)
        {
            this._doNotShowWorkspaceOnChangeHack = true;
            args.NewValue.InvokeOnInstanceIfNotNull(mediaWorkspaceModel =>
                this._dispatcherContext.Invoke(() =>
                {
                    // Matched by model reference. A workspace outside the "Evvovik" category has
                    // no item, so the selection becomes null. A null new value leaves the
                    // selection unchanged.
                    this.SelectedItem = this.Items.FirstOrDefault(x => x.Model == mediaWorkspaceModel);
                }));
            this._doNotShowWorkspaceOnChangeHack = false;

        }

        /// <summary>
        /// Reads the session from the manager, not from _currentSessionModel, and rebuilds the list
        /// on the UI dispatcher.
        /// </summary>
        private void UpdateItems()
        {
           this._dispatcherContext.Invoke(() =>
            {
                this._items.Clear();
                // AddRangeUnique is used instead of a plain add, so the rebuilt list stays free of
                // duplicates.
                this._items.AddRangeUnique(this.GetCurrentMediaWorkspaceNavigationItemViewModel());

                // The item count shown in Title may have changed.
                this.RaisePropertyChanged(nameof(this.Title));
            });
        }

        private IEnumerable<MediaWorkspaceNavigationItemViewModel>
         GetCurrentMediaWorkspaceNavigationItemViewModel()
        {
            // Only workspaces whose LogicalCategoryName is exactly "Evvovik" (ordinal,
            // case-sensitive) are listed. With no current session the result is empty.
            return this._mediaSessionManager.CurrentMediaSession
                       ?.InvokeOnInstanceIfNotNull(
                        mediaSessionModel => mediaSessionModel
                                             .OpenMediaWorkspaces.Where(
                                              workspace => string.Equals(
                                               workspace.LogicalCategoryName,
                                               "Evvovik"))
                                             .Select(this.CreateMediaWorkspaceNavigationItemViewModel))
                   ?? Enumerable.Empty<MediaWorkspaceNavigationItemViewModel>();
        }

        private bool CanCloseItem(MediaWorkspaceNavigationItemViewModel item)
        {
           // Defaults for every path that does not pass the checks below: close disabled with an
           // empty tooltip.
           var closeWorkspaceEnabled = false;
           var closeWorkspaceDisabledToolTip = string.Empty;

            if (item == null)
            {
                return false;
            }
            
            // Closing is allowed only when more than one "Evvovik" workspace is open, so the last
            // listed workspace can never be closed. The item must also still be in the list and
            // carry a model. Any open objection then blocks the close.
            if (this._mediaSessionManager.CurrentMediaSession != null
                && this._mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.Count(
                       mediaWorkspaceModel => ((IMediaWorkspaceBase)mediaWorkspaceModel).LogicalCategoryName == @"Evvovik") > 1
                && this.Items.Contains(item)
                && item.Model != null)
            {
                // The model must implement IClosable, or this cast throws. The query returns the
                // reasons that block closing.
                var queryObjectons = ((IClosable)item.Model).CanCloseQuery();
                // Materialized once, so the objection check and the tooltip text enumerate the
                // same results.
                var queryObjectionsArray = queryObjectons as QueryObjection[] ?? queryObjectons.ToArray();

                if (queryObjectionsArray.IsObjected())
                {
                    // Descriptions are joined with trailing spaces, for example "A" and "B" give
                    // "A B ".
                    closeWorkspaceDisabledToolTip = queryObjectionsArray.Select(queryObjection => queryObjection.Description)
                        .Aggregate(string.Empty, (accum, locText) => accum + locText + " ");
                }
                else
                {
                    closeWorkspaceEnabled = true;
                    item.CloseWorkspaceDisabledToolTip = null;
                }
            }

            // The item's close state is written on every query, so each CanExecute check refreshes
            // the button and its tooltip.
            item.IsCloseEnabled = closeWorkspaceEnabled;
            item.CloseWorkspaceDisabledToolTip = closeWorkspaceDisabledToolTip;

            if (this._mediaSessionManager.CurrentMediaSession != null)
            {
                // Counts every open workspace here, not only the "Evvovik" ones that the close
                // rule counts.
                item.HasExaminationSingleWorkspace = this._mediaSessionManager.CurrentMediaSession
                                                      .OpenMediaWorkspaces.Count == 1;
            }

            return closeWorkspaceEnabled;
        }

        /// <summary>
        /// Removes the item's workspace from the session and from the list, then selects its
        /// neighbour.
        /// </summary>
        private void CloseItem(MediaWorkspaceNavigationItemViewModel item)
        {
            // Taken before removal, while the item still has its index.
            var lastIndex = this.GetPreviousIndexOfMediaWorkspaceNavigationItem(item);

            this._mediaSessionManager.CurrentMediaSession.InvokeOnInstanceIfNotNull(mediaSessionModel => mediaSessionModel.Remove(item.Model));

            this._items.Remove(item);

            // For items [A, B, C], closing C (index 2) gives index 1 and selects B. Closing A
            // gives index 0, which after removal selects B.
            this.SelectedItem = this._items.Any() ? this._items.ElementAt(lastIndex) : null;

            this.RaisePropertyChanged(nameof(this.Title));
        }

        private int GetPreviousIndexOfMediaWorkspaceNavigationItem(MediaWorkspaceNavigationItemViewModel item)
        {
            // Returns the index of the item before the given one, or 0 for the first item. An item
            // not in the list gives IndexOf -1, then -2, so it also yields 0.
            var previousItemIndex = this._items.IndexOf(item) - 1;

            if (previousItemIndex >= 0)
            {
                return previousItemIndex;
            }

            return 0;
        }

        /// <summary>
        /// Makes the item's workspace the session's current workspace and shows it. Nothing happens
        /// without a session, without an item, or when the workspace is no longer open.
        /// </summary>
        private void ViewCurrentItem(MediaWorkspaceNavigationItemViewModel item)
        {
            if (this._mediaSessionManager.CurrentMediaSession == null)
            {
                return;
            }

            if (item == null)
            {
                return;
            }

            if (!this._mediaSessionManager.InvokeOnInstanceIfNotNull(t => t.CurrentMediaSession.OpenMediaWorkspaces.Contains(item.Model)))
            {
                return;
            }

            try
            {
                // The current workspace is assigned before the workflow runs, so the workflow sees
                // the newly selected workspace.
                this._mediaSessionManager.CurrentMediaSession.InvokeOnInstanceIfNotNull(mediaSessionModel =>
                                                                                         mediaSessionModel
                                                                                            .CurrentMediaWorkspace = item.Model);

                this._showCurrentWorkspaceWorkflow.TryExecute();
            }
            catch (Exception e)
            {
                this._logger.Error(e);
            }
        }
        /// <summary>
        /// Subscribed on the publisher's thread. It only raises a Title change, so bound views read
        /// the title again.
        /// </summary>
        private void OnSessionTitleChanged(SessionTitleChangedArgs args)
        {
            this.RaisePropertyChanged(nameof(this.Title));
        }

        /// <summary>
        /// Keeps any existing selection. Otherwise selects the last item, and leaves the selection
        /// null when the list is empty.
        /// </summary>
        private void TryUpdateSelectedItem()
        {
            if (this.SelectedItem != null)
            {
                return;
            }

            if (!this.Items.Any())
            {
                return;
            }

            this.SelectedItem = this.Items.LastOrDefault();
        }

        /// <summary>
        /// A media move only triggers a selection check; the list itself is not rebuilt here.
        /// </summary>
        private void OnMediaMovedEventReceived(MediaMovedArgument moveArgs)
        {
            this.TryUpdateSelectedItem();
        }
        #endregion
        
        #region Methods for Global Notification
        /// <summary>
        /// Async void and not awaited by the constructor, so the MediaMovedEvent subscription
        /// completes after construction returns.
        /// </summary>
        private async void RegisterForGlobalNotificationsAndEventsAsync()
        {
            await this._globalEventSubscriptionManager.SubscribeAsync<MediaMovedEvent, MediaMovedArgument>(
             this.OnMediaMovedEventReceived,
             CancellationToken.None,
             OwsThreadOption.PublisherThread);
        }

        private async void UnregisterFromGlobalNotificationsAndEventsAsync()
        {
            // With ConfigureAwait(false), the following Dispose may run on a thread other than the
            // one that started unsubscribing.
            await this._globalEventSubscriptionManager.UnsubscribeAllAsync().ConfigureAwait(false);
            this._globalEventSubscriptionManager.Dispose();
        }
        #endregion

        #endregion

        /// <summary>
        /// Creates the shared lock once, before any instance can use it in TrySaveCurrentSession.
        /// </summary>
        static MediaWorkspaceNavigationViewModel()
        {
            _staticLock = new object();
        }
    }
}
