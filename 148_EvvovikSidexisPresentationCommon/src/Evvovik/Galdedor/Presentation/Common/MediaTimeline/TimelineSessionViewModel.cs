/*
 * Shows the registered patient's media sessions as timeline items grouped by day, and lets the
 * user delete, restore and rename them. The constructor subscribes to patient registration
 * changes. For each patient it subscribes to that patient's session persistence and title events,
 * and each of these triggers GenerateDataStructure. In the rebuild hooks,
 * IsNecessaryToGenerateDataStructure clears every item and records the selected ones in the guid
 * set. When the same set reaches GenerateSpecificDataStructure, the fresh items with those guids
 * are selected again. GetFilteredItems drops anonymous sessions and regroups the rest by the date
 * chosen through IsSortByLastModified, and Dispose removes all subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public sealed class TimelineSessionViewModel : TimelineViewModelBase
    {
        private readonly IMediaSessionIconRegistrar _mediaSessionIconRegistrar;

        private readonly IMediaSessionManager _mediaSessionManager;

        private readonly IPatientRegistrationManager _patientRegistrationManager;

        private readonly RestoreSessionClientWorkflow _restoreSessionClientWorkflow;

        private readonly IUIDispatcherContext _dispatcherContext;

        private readonly ILogger _logger;

        /// <summary>
        /// Set before the first await in Dispose, so a second Dispose call skips the unsubscribe
        /// steps.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Chooses which timestamp GetFilteredItems stamps onto each session item: last-modified
        /// when true, creation time when false.
        /// </summary>
        private bool _isSortByLastModified;

        /// <summary>
        /// Token for the current patient's persistence-changed subscription. It is null while no
        /// patient is registered or after deregistration, and it is required to unsubscribe.
        /// </summary>
        private IOwsSubscriptionToken _subscription;

        /// <summary>
        /// Token for the current patient's title-changed subscription, with the same null rules as
        /// _subscription.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionTitleChanged;

        public TimelineSessionViewModel(ILoggerService loggerService, IDialogService dialogService, IImageRepository imageRepository, IUIDispatcherContext dispatcherContext, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, IMediaSessionIconRegistrar mediaSessionIconRegistrar, IMediaSessionManager mediaSessionManager, IPatientRegistrationManager patientRegistrationManager, IOwsEventAggregator eventAggregator, RestoreSessionClientWorkflow restoreSessionClientWorkflow)
            : base(loggerService, dialogService, imageRepository, eventAggregator, findingManager, mediaDescriptorNameResolver)
        {
            _logger = LoggerService.GetLogger(GetType());
            _dispatcherContext = dispatcherContext;
            _mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            _mediaSessionManager = mediaSessionManager;
            _patientRegistrationManager = patientRegistrationManager;
            _restoreSessionClientWorkflow = restoreSessionClientWorkflow;

            // Registration changes arrive on a background thread, and the handler swaps the
            // per-patient subscriptions to the newly registered patient.
            EventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(HandlePatientRegistrationChanged, OwsThreadOption.BackgroundThread, false);
            // Subscribes to the session events of the patient that is already registered at
            // construction time. Later patients are handled by HandlePatientRegistrationChanged.
            RegisterForPatientRelatedNotificationsAndEventsAsync(_patientRegistrationManager.RegisteredPatient).RunObserved(false).ConfigureAwait(false);
        }

        public bool IsSortByLastModified
        {
            get
            {
                return _isSortByLastModified;
            }
            set
            {
                // UpdateVisualizationDataStructure is passed as the change callback, so changing
                // the flag refreshes the view, which GetFilteredItems then regroups by the newly
                // chosen timestamp.
                CompareSetRaiseProperty(ref _isSortByLastModified, value, null, null, "IsSortByLastModified", UpdateVisualizationDataStructure, null);
            }
        }

        /// <summary>
        /// Raised by DeleteSession when the base reports no coverflows left after the rebuild.
        /// </summary>
        public event Action SwitchBackToMediaViewEvent;

        /// <summary>
        /// Raised by UpdateSessionInfo with the refreshed summary after a rename.
        /// </summary>
        public event EventHandler<OwsValueEventArgs<MediaSessionSummary>> UpdateFixedSessionSummaryEvent;

        /// <summary>
        /// Raised by DeleteSession after the manager has deleted the session and before the
        /// timeline is rebuilt.
        /// </summary>
        public event Action ReleaseSessionSummaryEvent;

        /// <summary>Deletes the <see cref="P:Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineViewModelBase.SelectedItems" />.</summary>
        public void DeleteSelectedSession()
        {
            try
            {
                // Nothing is done on an empty selection. Otherwise only the first selected item is
                // deleted, and it is ignored if it is not a session item.
                if (!SelectedItems.Any())
                {
                    return;
                }
                if (SelectedItems.First() is TimelineSessionItemViewModel timelineSessionItemViewModel)
                {
                    DeleteSession(timelineSessionItemViewModel.MediaSessionSummary);
                }
            }
            catch (Exception exceptionToHandle)
            {
                TraceExecutionException(_logger, exceptionToHandle, "DeleteSelectedSession");
            }
        }

        /// <summary>Restores the <see cref="P:Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineViewModelBase.SelectedItems" />.</summary>
        public void RestoreSelectedSession()
        {
            try
            {
                // With nothing selected, First throws InvalidOperationException, which the catch
                // below traces instead of propagating.
                if (SelectedItems.First() is TimelineSessionItemViewModel timelineSessionItemViewModel)
                {
                    RestoreSession(timelineSessionItemViewModel.MediaSessionSummary);
                }
            }
            catch (Exception exceptionToHandle)
            {
                TraceExecutionException(_logger, exceptionToHandle, "RestoreSelectedSession");
            }
        }

        /// <summary>Restores the given session.</summary>
        /// <param name="sessionSummary">The session to restore.</param>
        public void RestoreSession(MediaSessionSummary sessionSummary)
        {
            try
            {
                // Any exception from the workflow is traced and not rethrown to the caller.
                _restoreSessionClientWorkflow.RestoreSession(sessionSummary);
            }
            catch (Exception exceptionToHandle)
            {
                TraceExecutionException(_logger, exceptionToHandle, "RestoreSession");
            }
        }

        /// <summary>Renames the given temporary rename session from the temporary rename data structure.</summary>
        /// <param name="guid">The GUID of the session to rename.</param>
        /// <param name="title">The new title for the session.</param>
        public void RenameSession(Guid guid, string title)
        {
            try
            {
                // An empty guid or a blank title only logs a warning; the manager is not called
                // and the item is left unchanged.
                if (guid == Guid.Empty || string.IsNullOrWhiteSpace(title))
                {
                    _logger.Warn("TimelineSessionViewModel - RenameSession failed -> new session title empty or session guid not valid.");
                    return;
                }
                _mediaSessionManager.RenameSession(guid, title);
                // Pulls the renamed summary back into the matching timeline item. A failure here
                // is handled by the catches below like a failed rename.
                UpdateSessionInfo(guid);
            }
            catch (LockException ex)
            {
                // A lock held elsewhere produces a message built from the lock validation state,
                // the session guid and the blocking locks, shown under the info title.
                TraceExecutionException(_logger, VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage(ex.LockerValidationState, guid, ex.BlockingLockInfos), ex, "RenameSession");
            }
            catch (Exception exceptionToHandle)
            {
                TraceExecutionException(_logger, exceptionToHandle, "RenameSession");
            }
        }

        /// <summary>
        /// Detaches and removes every current item and adds the guids of the selected ones to the
        /// set. It returns true in every case, so sessions are always rebuilt from scratch.
        /// </summary>
        protected override bool IsNecessaryToGenerateDataStructure(ISet<Guid> guids)
        {
            guids.AddRange(RemoveAllTimelineItems());
            return true;
        }

        protected override void GenerateSpecificDataStructure(ISet<Guid> guids)
        {
            // With no registered patient nothing is added.
            if (_patientRegistrationManager.RegisteredPatient == null)
            {
                return;
            }
            foreach (MediaSessionSummary item in _mediaSessionManager.GetSessionsForPatient(_patientRegistrationManager.RegisteredPatient.Guid))
            {
                // Each summary from the manager becomes a new item. The three handlers attached
                // below are the same ones RemoveAllTimelineItems detaches, so each item is
                // subscribed only while it is in the structure.
                TimelineSessionItemViewModel timelineSessionItemViewModel = new TimelineSessionItemViewModel(item, base.MediaDescriptorNameResolver, _mediaSessionIconRegistrar);
                timelineSessionItemViewModel.IsLocked = false;
                timelineSessionItemViewModel.ItemSelectedEvent += OnItemSelectionChanged;
                timelineSessionItemViewModel.TotalSelectionResetRequiredEvent += OnImagePresenterTotalSelectionResetRequired;
                timelineSessionItemViewModel.ItemRightClickedEvent += OnItemRightClickedEvent;
                // Restores the selection recorded when the previous items were removed.
                if (guids.Contains(timelineSessionItemViewModel.AttachedDataGuid))
                {
                    timelineSessionItemViewModel.IsSelected = true;
                }
                // Items are keyed by the calendar day of their sort time, so a session at 09:10
                // and one at 17:45 on the same day share one list.
                DateTime date = timelineSessionItemViewModel.DateTimeToSortBy.Date;
                if (ItemsDataStructure.ContainsKey(date))
                {
                    ItemsDataStructure[date].Add(timelineSessionItemViewModel);
                }
                else
                {
                    ItemsDataStructure.Add(date, new List<TimelineItemViewModelBase>() { timelineSessionItemViewModel });
                }
            }
        }

        protected override void FinishGenerateDataStructure(ISet<Guid> guids)
        {
        }

        protected override Dictionary<DateTime, List<TimelineItemViewModelBase>> GetFilteredItems()
        {
            Dictionary<DateTime, List<TimelineItemViewModelBase>> filteredItems = new Dictionary<DateTime, List<TimelineItemViewModelBase>>();
            foreach (List<TimelineItemViewModelBase> value in ItemsDataStructure.Values)
            {
                foreach (TimelineItemViewModelBase item in value)
                {
                    // Non-session items and anonymous sessions are left out of the filtered view
                    // but stay in ItemsDataStructure.
                    if (!(item is TimelineSessionItemViewModel timelineSessionItemViewModel) || timelineSessionItemViewModel.MediaSessionSummary.IsAnonymousSession)
                    {
                        continue;
                    }
                    // This re-stamps the sort time on the shared item object, so it also changes
                    // DateTimeToSortBy for the item as stored in ItemsDataStructure.
                    if (IsSortByLastModified)
                    {
                        timelineSessionItemViewModel.SetDateTimeToSortByToLastModified();
                    }
                    else
                    {
                        timelineSessionItemViewModel.SetDateTimeToSortByToCreationTimeStamp();
                    }
                    // The group key is taken after re-stamping. When sorting by last modified, a
                    // session created on one day and edited on a later day moves to the later
                    // day's group.
                    if (filteredItems.ContainsKey(item.DateTimeToSortBy.Date))
                    {
                        filteredItems[item.DateTimeToSortBy.Date].Add(item);
                    }
                    else
                    {
                        filteredItems.Add(item.DateTimeToSortBy.Date, new List<TimelineItemViewModelBase>() { item });
                    }
                }
            }
            return filteredItems;
        }

        /// <summary>
        /// Because the method is async void, the caller returns at the first await that does not
        /// complete at once, and base.Dispose(disposing) runs only after deregistration has
        /// finished.
        /// </summary>
        protected override async void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                base.EventAggregator.GetEvent<PatientRegistrationChangedEvent>().Unsubscribe(HandlePatientRegistrationChanged);
                await DeregisterFromPatientRelatedNotificationsAndEventsAsync();
            }
            base.Dispose(disposing);
        }

        private static bool CheckToBeMatchingSession(object timelineItem, Guid guid)
        {
            // Non-session items never match, so the caller's lookup only ever finds session items.
            if (timelineItem is TimelineSessionItemViewModel)
            {
                return ((TimelineSessionItemViewModel)timelineItem).MediaSessionSummary.Guid.Equals(guid);
            }
            return false;
        }

        private async Task RegisterForPatientRelatedNotificationsAndEventsAsync(IPatientModel patient)
        {
            // Without a patient no subscriptions are made, and the tokens keep their current
            // values.
            if (patient == null)
            {
                return;
            }
            // The cast exposes the selective SubscribeAsync that filters by patient guid, so only
            // this patient's session events arrive, delivered on the UI thread.
            _subscription = await ((OwsSelectiveCompositePresentationEvent<SessionPersistanceChangedArgs>)base.EventAggregator.GetEvent<SessionEvents.MediaSessionPersistanceChangedEvent>()).SubscribeAsync(OnSessionPersistanceChanged, OwsThreadOption.UIThread, false, patient.Guid).ConfigureAwait(false);
            _subscriptionTitleChanged = await ((OwsSelectiveCompositePresentationEvent<SessionTitleChangedArgs>)base.EventAggregator.GetEvent<SessionEvents.MediaSessionTitleChangedEvent>()).SubscribeAsync(OnSessionTitleChanged, OwsThreadOption.UIThread, false, patient.Guid).ConfigureAwait(false);
        }

        /// <summary>
        /// Any title change rebuilds the whole timeline, and the arguments are not read.
        /// </summary>
        private void OnSessionTitleChanged(SessionTitleChangedArgs args)
        {
            GenerateDataStructure();
        }

        /// <summary>
        /// Any persistence change, such as a session being added or deleted, rebuilds the whole
        /// timeline, and the arguments are not read.
        /// </summary>
        private void OnSessionPersistanceChanged(SessionPersistanceChangedArgs args)
        {
            GenerateDataStructure();
        }

        private async Task DeregisterFromPatientRelatedNotificationsAndEventsAsync()
        {
            // Each token is unsubscribed only if present and is then cleared, so a second call
            // does nothing.
            if (_subscription != null)
            {
                await base.EventAggregator.GetEvent<SessionEvents.MediaSessionPersistanceChangedEvent>().UnsubscribeAsync(_subscription).ConfigureAwait(false);
                _subscription = null;
            }
            if (_subscriptionTitleChanged != null)
            {
                await base.EventAggregator.GetEvent<SessionEvents.MediaSessionTitleChangedEvent>().UnsubscribeAsync(_subscriptionTitleChanged).ConfigureAwait(false);
                _subscriptionTitleChanged = null;
            }
        }

        /// <summary>
        /// Deregisters first so the previous patient's tokens are released before they are
        /// overwritten. A null Current leaves no session subscriptions.
        /// </summary>
        private async void HandlePatientRegistrationChanged(PatientRegistrationChangedEventArgs eventArgs)
        {
            await DeregisterFromPatientRelatedNotificationsAndEventsAsync().ConfigureAwait(false);
            await RegisterForPatientRelatedNotificationsAndEventsAsync(eventArgs.Current).ConfigureAwait(false);
        }

        private ISet<Guid> RemoveAllTimelineItems()
        {
            // Collects the guids of items that were selected, so the rebuild can select their
            // replacements.
            HashSet<Guid> deselectedGuids = new HashSet<Guid>();
            for (int dayIndex = ItemsDataStructure.Count - 1; dayIndex >= 0; dayIndex--)
            {
                KeyValuePair<DateTime, List<TimelineItemViewModelBase>> dayEntry = ItemsDataStructure.ElementAt(dayIndex);
                // Walks each list from the end, so removing an item does not shift the items still
                // to be visited.
                for (int itemIndex = dayEntry.Value.Count - 1; itemIndex >= 0; itemIndex--)
                {
                    TimelineItemViewModelBase timelineItemViewModelBase = dayEntry.Value[itemIndex];
                    if (timelineItemViewModelBase.IsSelected)
                    {
                        deselectedGuids.Add(timelineItemViewModelBase.AttachedDataGuid);
                        // Deselects before removal so each item leaves the structure in an
                        // unselected state.
                        timelineItemViewModelBase.IsSelected = false;
                    }
                    timelineItemViewModelBase.ItemRightClickedEvent -= OnItemRightClickedEvent;
                    timelineItemViewModelBase.TotalSelectionResetRequiredEvent -= OnImagePresenterTotalSelectionResetRequired;
                    timelineItemViewModelBase.ItemSelectedEvent -= OnItemSelectionChanged;
                    dayEntry.Value.Remove(timelineItemViewModelBase);
                }
                // Days left with no items are removed, which leaves the structure empty once every
                // item has been removed.
                if (dayEntry.Value.Count == 0)
                {
                    ItemsDataStructure.Remove(dayEntry.Key);
                }
            }
            return deselectedGuids;
        }

        /// <summary>
        /// Builds a one-entry context menu on each right-click. The delete entry is disabled for
        /// the session that is currently open.
        /// </summary>
        private void OnItemRightClickedEvent(object sender, OwsValueEventArgs<TimelineItemViewModelBase> eventArgs)
        {
            try
            {
                TimelineSessionItemViewModel item = eventArgs.Value as TimelineSessionItemViewModel;
                if (item == null)
                {
                    return;
                }
                // An exception raised here, for example when there is no current session, is
                // caught below and traced, so no menu opens.
                bool isCurrentSession = item.MediaSessionSummary.Guid == _mediaSessionManager.CurrentMediaSession.Guid;
                ContextMenu contextMenu = new ContextMenu();
                MenuItem menuItem = new MenuItem();
                menuItem.Header = Evvovik.Sidexis.Common.Resources.Properties.Resources.MenuItem_DeleteSession;
                menuItem.Click += (object sendingObject, RoutedEventArgs routedEventArgs) => DeleteSession(item.MediaSessionSummary);
                menuItem.IsEnabled = !isCurrentSession;
                menuItem.ToolTip = (isCurrentSession ? Evvovik.Sidexis.Common.Resources.Properties.Resources.ToolTip_DeleteCurrentSession : null);
                // Shows the tooltip that explains why delete is unavailable, even though the entry
                // is disabled.
                menuItem.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                contextMenu.Items.Add(menuItem);
                contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                // Opens the menu at the mouse position at once, without attaching it to any
                // control.
                contextMenu.IsOpen = true;
            }
            catch (Exception exceptionToHandle)
            {
                TraceExecutionException(_logger, exceptionToHandle, "OnItemRightClickedEvent");
            }
        }

        private void DeleteSession(MediaSessionSummary session)
        {
            // Starts as Guid.Empty so the lock-failure message below always has a guid, even if
            // reading session.Guid throws.
            Guid guid = Guid.Empty;
            try
            {
                guid = session.Guid;
                // Deletion comes first; a LockException here skips the release, the rebuild and
                // the view switch.
                _mediaSessionManager.DeleteSession(guid);
                if (this.ReleaseSessionSummaryEvent != null)
                {
                    this.ReleaseSessionSummaryEvent();
                }
                GenerateDataStructure();
                // Evaluated after the rebuild, so a count of zero means the deletion left nothing
                // to show, and the host is asked to return to the media view.
                int coverflowsCount = base.CoverflowsCount;
                if (coverflowsCount == 0)
                {
                    if (this.SwitchBackToMediaViewEvent != null)
                    {
                        this.SwitchBackToMediaViewEvent();
                    }
                }
            }
            catch (LockException ex)
            {
                TraceExecutionException(_logger, VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage(ex.LockerValidationState, guid, ex.BlockingLockInfos), ex, "DeleteSession");
            }
            catch (Exception exceptionToHandle)
            {
                TraceExecutionException(_logger, exceptionToHandle, "DeleteSession");
            }
        }

        private void UpdateSessionInfo(Guid guid)
        {
            if (_patientRegistrationManager.RegisteredPatient == null)
            {
                return;
            }
            // Searches every day for the session item with this guid. It returns early if none is
            // shown, and SingleOrDefault throws if two items share the guid.
            TimelineSessionItemViewModel timelineSessionItemViewModel = ItemsDataStructure.Values.SelectMany((List<TimelineItemViewModelBase> timelineItem) => timelineItem).SingleOrDefault((TimelineItemViewModelBase timelineItem) => TimelineSessionViewModel.CheckToBeMatchingSession(timelineItem, guid)) as TimelineSessionItemViewModel;
            if (timelineSessionItemViewModel == null)
            {
                return;
            }
            // Single throws if the manager no longer lists the session, and the exception reaches
            // RenameSession's handlers.
            MediaSessionSummary summary = _mediaSessionManager.GetSessionsForPatient(_patientRegistrationManager.RegisteredPatient.Guid).Single((MediaSessionSummary sessionSummary) => sessionSummary.Guid.Equals(guid));
            if (summary == null)
            {
                return;
            }
            // Replacing the summary on the existing item keeps its place and selection without a
            // full rebuild.
            timelineSessionItemViewModel.MediaSessionSummary = summary;
            // The delegate is copied to a local, so a handler removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler<OwsValueEventArgs<MediaSessionSummary>> updateFixedSessionSummaryEvent = this.UpdateFixedSessionSummaryEvent;
            if (updateFixedSessionSummaryEvent != null)
            {
                updateFixedSessionSummaryEvent(this, new OwsValueEventArgs<MediaSessionSummary>(summary));
            }
        }
    }
}
