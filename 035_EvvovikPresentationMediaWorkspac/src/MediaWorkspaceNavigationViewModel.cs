/*
 * Keeps a bindable list of navigation items for the current media session's open workspaces whose
 * logical category name is "Evvovik", and keeps the selection in step with the session's current
 * workspace. The constructor subscribes to session-changed and workspace-changed events and to
 * persistence and media-moved notifications, then fills the list from the current session. Session
 * changes and changes to OpenMediaWorkspaces rebuild the list on the UI dispatcher. Choosing an
 * item makes its workspace current and runs the show-workspace workflow, and closing an item
 * removes its workspace from the session and selects the item before it. Dispose releases the
 * subscriptions and empties the list.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using MediaDisplayEvents = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
    /// <summary>
    /// View Model for the MediaWorkspaceNavigationView
    /// </summary>
    public class MediaWorkspaceNavigationViewModel : ViewModelBase, IMediaWorkspaceNavigationViewModel
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ObservableCollection<IMediaWorkspaceNavigationItemViewModel> _items;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IMediaWorkspaceNavigationRegistrar _mediaWorkspaceNavigationRestistrar;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private bool _isOpen;
        private IMediaWorkspaceNavigationItemViewModel _selectedItem;
        private IMediaSessionModel _currentSessionModel;
        private ICommand _closeCommand;
        /// <summary>
        /// Set only while ObserveCurrentWorkspaceChanged writes the event's workspace into
        /// SelectedItem, so that the setter skips ViewCurrentItem and does not push the workspace
        /// that is already current back into the session.
        /// </summary>
        private bool _doNotShowWorkspaceOnChangeHack;
        private readonly ICommand _saveSessionCommand;
        private readonly ILogger _logger;
        private IMediaWorkspaceNavigationModel _model;
        /// <summary>
        /// Registration handles from the notification receiver; Dispose releases both of them.
        /// </summary>
        private IDisposable _sessionSavedCallBackHandle;
        private IDisposable _mediaMovedTokenDisposable;

        public MediaWorkspaceNavigationViewModel(
            IOwsEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager,
            INotifyPropertyChangedListener notifyPropertyChangedListener, IUIDispatcherContext dispatcherContext,
            IMediaWorkspaceNavigationRegistrar navigationRegistrar, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow,
            INotificationReceiver notificationReceiver, ILoggerService loggerSvc)
        {
            _logger = loggerSvc.GetLogger(GetType());
            _dispatcherContext = dispatcherContext;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _mediaSessionManager = mediaSessionManager;
            _eventAggregator = eventAggregator;
            _mediaWorkspaceNavigationRestistrar = navigationRegistrar;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            // The notification's content is ignored; any persistence change only refreshes Title.
            _sessionSavedCallBackHandle = notificationReceiver.RegisterFor<MediaSessionsPersistenceChangedNotification>(HandlePersistanceChanged);
            _items = new ObservableCollection<IMediaWorkspaceNavigationItemViewModel>(GetCurrentMediaWorkspaceNavigationItemViewModel());
            eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Subscribe(ObserveCurrentMediaSession);
            eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>().Subscribe(ObserveCurrentWorkspaceChanged);
            _saveSessionCommand = new OwsUICommand(OnSessionSave);
            _mediaMovedTokenDisposable = notificationReceiver.RegisterFor<MediaMovedNotification>(HandleMediaMoved);

            // Runs the same path as a session-changed event for the session current at
            // construction. It attaches the property listener and rebuilds the list the line above
            // already filled, because the event subscription only reacts to later changes.
            ObserveCurrentMediaSession(_mediaSessionManager.CurrentMediaSession);
        }

        /// <summary>
        /// Backing model
        /// </summary>
        public IMediaWorkspaceNavigationModel Model
        {
            get { return _model; }
            // Moves the CurrentSessionSaved handler from the old model to the new one, so only the
            // assigned model refreshes Title; assigning null just detaches.
            set
            {
                if (_model != null)
                {
                    _model.CurrentSessionSaved -= ModelOnCurrentSessionSaved;
                }
                _model = value;
                if (_model != null)
                {
                    _model.CurrentSessionSaved += ModelOnCurrentSessionSaved;
                }
            }
        }

        /// <summary>
        /// Determines whether the navigation panel is open or closed
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set { CompareSetRaiseProperty(ref _isOpen, value, () => IsOpen); }
        }

        /// <summary>
        /// Collection of open workspaces as navigation item view models
        /// </summary>
        public IEnumerable<IMediaWorkspaceNavigationItemViewModel> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Determines the currently selected navigation view model
        /// </summary>
        public IMediaWorkspaceNavigationItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // After the value changes, afterChange shows the chosen workspace unless the flag
                // is set. After the notification, TryUpdateSelectedItem replaces a null selection
                // with the last item, so clearing the selection while items exist leaves the last
                // item selected.
                CompareSetRaiseProperty(ref _selectedItem, value,
                    beforeChange: null,
                    afterChange: () => { if (!_doNotShowWorkspaceOnChangeHack) ViewCurrentItem(value); },
                    propertyExpression: () => SelectedItem,
                    afterNotify: TryUpdateSelectedItem,
                    syncRoot: this
                );
            }
        }

        /// <summary>
        /// Command that closes the current item
        /// </summary>
        public ICommand CloseItemCommand
        {
            // Created on first access; CanCloseItem decides whether a given item can be closed and
            // also updates that item's close state.
            get { return _closeCommand ?? (_closeCommand = new OwsUICommand<IMediaWorkspaceNavigationItemViewModel>(CloseItem, CanCloseItem)); }
        }

        public string Title
        {
            get
            {
                string title = Resources.Label_SessionWorkspaces;
                string numberOfItems = _items.Count.ToString(CultureInfo.InvariantCulture);
                // With three items the title is the label followed by " (3)", the count formatted
                // with the invariant culture. An empty list shows the bare label.
                return _items.Count > 0 ? string.Format(title + " ({0})", numberOfItems, CultureInfo.CurrentCulture) : title;
            }
        }

        public ICommand SaveSessionCommand
        {
            get { return _saveSessionCommand; }
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            // When called with false, only the base disposal runs and the subscriptions and list
            // are left untouched.
            if (!isDisposing)
            {
                return;
            }

            _sessionSavedCallBackHandle.Dispose();
            _sessionSavedCallBackHandle = null;

            _eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Unsubscribe(ObserveCurrentMediaSession);
            _eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>().Unsubscribe(ObserveCurrentWorkspaceChanged);
            // Detaches the listener from the session the manager reports as current at this
            // moment.
            _notifyPropertyChangedListener.Detach(_mediaSessionManager.CurrentMediaSession);

            _mediaMovedTokenDisposable.Dispose();

            _items.Clear();
        }

        private void ModelOnCurrentSessionSaved()
        {
            RaisePropertyChanged("Title");
        }

        private void OnSessionSave(object commandParameter)
        {
            // Model must be assigned before this command runs, because it is dereferenced without
            // a check. Title is refreshed later through the CurrentSessionSaved handler hooked in
            // the Model setter.
            Model.TrySaveCurrentSession(false);
        }

        private IMediaWorkspaceNavigationItemViewModel CreateMediaWorkspaceNavigationItemViewModel(IMediaWorkspaceModel mediaWorkspaceModel)
        {
            // Default icon, used when the registrar has no description for the workspace type or
            // the description's icon key is null or empty.
            var iconFileURI = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconLightdesk.png";

            var uiDescription = _mediaWorkspaceNavigationRestistrar.GetUiDescriptionSet(mediaWorkspaceModel.LogicalTypeName);

            if (uiDescription != null && uiDescription.IconResourceKey.IsNotNullOrEmpty())
            {
                iconFileURI = uiDescription.IconResourceKey;
            }

            // Whatever icon key is used must be an absolute URI string, otherwise the Uri
            // constructor throws and no item is created.
            return new MediaWorkspaceNavigationItemViewModel(mediaWorkspaceModel, new Uri(iconFileURI));
        }

        private void ObserveCurrentMediaSession(OwsValueChangedEventArgs<IMediaSessionModel> args)
        {
            ObserveCurrentMediaSession(args.NewValue);
        }

        private void ObserveCurrentMediaSession(IMediaSessionModel newValue)
        {
            // The whole swap runs through the dispatcher, so the collection the view binds to is
            // only changed there.
            _dispatcherContext.Invoke(() =>
            {
                if (_currentSessionModel != null)
                {
                    // Detaching the previous session stops its OpenMediaWorkspaces changes from
                    // calling UpdateItems.
                    _notifyPropertyChangedListener.Detach(_currentSessionModel);
                }

                // Clears the list on every session change and refills it from the new session's
                // open workspaces.
                _items.Clear();

                _currentSessionModel = newValue;

                if (_currentSessionModel != null)
                {
                    // From now on every change to this session's OpenMediaWorkspaces calls
                    // UpdateItems, which rebuilds the whole list.
                    _notifyPropertyChangedListener.Attach(_currentSessionModel, mediaSessionModel => mediaSessionModel.OpenMediaWorkspaces, UpdateItems);
                    // Applies the same category filter as
                    // GetCurrentMediaWorkspaceNavigationItemViewModel, and creates fresh item view
                    // models each time.
                    _items.AddRangeUnique(_currentSessionModel.OpenMediaWorkspaces
                        .Where(mediaWorkspaceModel => mediaWorkspaceModel.LogicalCategoryName == "Evvovik")
                        .Select(CreateMediaWorkspaceNavigationItemViewModel));
                }

                RaisePropertyChanged("Title");
            });
        }

        private void ObserveCurrentWorkspaceChanged(OwsValueChangedEventArgs<IMediaWorkspaceModel> args)
        {
            // The flag is raised around the selection update so that the setter does not call
            // ViewCurrentItem. A null new workspace leaves SelectedItem unchanged.
            _doNotShowWorkspaceOnChangeHack = true;

            args.NewValue.InvokeOnInstanceIfNotNull(mediaWorkspaceModel =>
            {
                _dispatcherContext.Invoke(() =>
                {
                    // Items are matched by their model reference. A workspace with no item, such
                    // as one in another category, gives null, and TryUpdateSelectedItem then falls
                    // back to the last item if the list is not empty.
                    SelectedItem = Items.FirstOrDefault(mediaWorkspaceNavigationItemViewModel => mediaWorkspaceNavigationItemViewModel.Model == mediaWorkspaceModel);
                });
            });

            _doNotShowWorkspaceOnChangeHack = false;
        }

        private void UpdateItems()
        {
            // Rebuilds from the manager's current session rather than from _currentSessionModel,
            // and refreshes the count in Title.
            _dispatcherContext.Invoke(() =>
            {
                _items.Clear();
                _items.AddRangeUnique(GetCurrentMediaWorkspaceNavigationItemViewModel());
                RaisePropertyChanged("Title");
            });
        }

        private IEnumerable<IMediaWorkspaceNavigationItemViewModel> GetCurrentMediaWorkspaceNavigationItemViewModel()
        {
            // The sequence is lazy, so item view models are created when the caller enumerates it.
            // With no current session the ?? fallback yields an empty sequence.
            return _mediaSessionManager.CurrentMediaSession
                   .InvokeOnInstanceIfNotNull(mediaSessionModel =>
                       mediaSessionModel.OpenMediaWorkspaces
                           .Where(mediaWorkspaceModel => mediaWorkspaceModel.LogicalCategoryName == "Evvovik")
                           .Select(CreateMediaWorkspaceNavigationItemViewModel))
                   ?? Enumerable.Empty<IMediaWorkspaceNavigationItemViewModel>();
        }

        /// <summary>
        /// Besides answering the question, this writes IsCloseEnabled, the disabled tooltip and
        /// HasExaminationSingleWorkspace onto the item for the view to bind to.
        /// </summary>
        private bool CanCloseItem(IMediaWorkspaceNavigationItemViewModel item)
        {
            var isCloseEnabled = false;
            string reason = string.Empty;

            // A null item gives false without touching any item state.
            if (item == null)
            {
                return isCloseEnabled;
            }

            if (_mediaSessionManager.CurrentMediaSession != null)
            {
                // Closing requires more than one "Evvovik" workspace to be open, the item to be in
                // the list and the item to have a model. For example, one "Evvovik" workspace plus
                // two of other categories gives a count of 1, so closing stays disabled with an
                // empty tooltip.
                if (_mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.
                    Where(mediaWorkspaceModel =>
                            mediaWorkspaceModel.LogicalCategoryName == "Evvovik").Count() > 1
                    && Items.Contains(item) && item.Model != null)
                {
                    var queryObjections = item.Model.CanCloseQuery();
                    // Materialized once so that IsObjected and the description query do not run
                    // the objection query twice.
                    var enumerable = queryObjections as QueryObjection[] ?? queryObjections.ToArray();

                    if (!enumerable.IsObjected())
                    {
                        isCloseEnabled = true;
                        item.CloseWorkspaceDisabledToolTip = null;
                    }
                    else
                    {
                        // Joins the objection descriptions, each followed by a space: objections
                        // "A" and "B" give "A B ".
                        reason = enumerable.Select(queryObjection => queryObjection.Description)
                                             .Aggregate(string.Empty, (accum, locText) => accum + locText + " ");
                    }
                }
            }

            // Reason stays empty whenever the checks above did not reach an objection.
            item.IsCloseEnabled = isCloseEnabled;
            item.CloseWorkspaceDisabledToolTip = reason;

            if(_mediaSessionManager.CurrentMediaSession != null)
            {
                // Counts every open workspace in the session, not only those in the "Evvovik"
                // category.
                item.HasExaminationSingleWorkspace = _mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.Count == 1;
            }

            return isCloseEnabled;
        }

        private void CloseItem(IMediaWorkspaceNavigationItemViewModel item)
        {
            // The index is taken before removal: an item at position i gives i-1, and the first
            // item or one not in the list gives 0. For [A,B,C], closing C gives 1 and B is
            // selected from [A,B], while closing A gives 0 and B is selected from [B,C].
            int indexOfPreviousItem = GetPreviousIndexOfMediaWorkspaceNavigationItem(item);
            _mediaSessionManager.CurrentMediaSession.InvokeOnInstanceIfNotNull(mediaSessionModel => mediaSessionModel.Remove(item.Model));
            _items.Remove(item);
            // Assigning the new selection runs ViewCurrentItem for it; when the list is now empty
            // the selection becomes null and TryUpdateSelectedItem does nothing.
            SelectedItem = _items.Any() ? _items.ElementAt(indexOfPreviousItem) : null;
            RaisePropertyChanged("Title");
        }

        private int GetPreviousIndexOfMediaWorkspaceNavigationItem(IMediaWorkspaceNavigationItemViewModel item)
        {
            var previousIndex = _items.IndexOf(item) - 1;

            return (previousIndex >= 0)? previousIndex : 0;
        }

        private bool CanViewCurrentItem(IReadOnlyViewModel<IMediaWorkspaceModel> item)
        {
            // True only with a current session, a non-null item and the item's model among that
            // session's open workspaces.
            return _mediaSessionManager.CurrentMediaSession != null && item != null && _mediaSessionManager.InvokeOnInstanceIfNotNull(
                mediaSessionManager => mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.Contains(item.Model));
        }

        private void ViewCurrentItem(IReadOnlyViewModel<IMediaWorkspaceModel> item)
        {
            if (!CanViewCurrentItem(item))
            {
                return;
            }

            // Exceptions from switching the current workspace or running the workflow are logged
            // and not rethrown, so the SelectedItem setter does not fail on them.
            try
            {
                _mediaSessionManager.CurrentMediaSession.InvokeOnInstanceIfNotNull(mediaSessionModel => mediaSessionModel.CurrentMediaWorkspace = item.Model);
                _showCurrentWorkspaceWorkflow.TryExecute();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private void HandlePersistanceChanged(MediaSessionsPersistenceChangedNotification notification)
        {
            RaisePropertyChanged("Title");
        }

        private void TryUpdateSelectedItem()
        {
            // Avoid to get stuck, when there is a media workspace, but no selectedItem
            if (SelectedItem == null && Items.Any())
            {
                // Called after each SelectedItem notification and on media-moved notifications;
                // only a null selection is replaced.
                SelectedItem = Items.LastOrDefault();
            }
        }

        private void HandleMediaMoved(MediaMovedNotification mediaMovedNotification)
        {
            // The notification's content is ignored; a media move only re-checks that some item is
            // selected.
            TryUpdateSelectedItem();
        }
    }
}
