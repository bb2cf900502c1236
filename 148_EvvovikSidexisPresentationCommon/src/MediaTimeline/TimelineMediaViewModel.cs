/*
 * Maintains a timeline of media tiles for the currently registered patient, grouped by calendar
 * day and narrowed by anatomic-region and media-classification filters. Setting ItemsSource
 * triggers GenerateDataStructure. The three generation overrides share _itemsList: the first
 * snapshots the source and prunes stale tiles, the second adds new tiles, and the last records the
 * snapshot for the next comparison. Media, finding and module events only queue ids under
 * _mediaUpdateLock and trigger _mediaUpdateRunner. UpdateMediaItemState drains those queues,
 * fetches fresh summaries on a background task chained in _mediaUpdateTask, and applies them on
 * the UI dispatcher. Patient-scoped finding subscriptions are swapped on each patient change, and
 * global subscriptions last until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Timeline view model for media, combining item generation from ItemsSource, filter-driven
    /// visualization, a flattened grouped CoverflowsView, and event-driven refresh of existing
    /// tiles.
    /// </summary>
    public sealed class TimelineMediaViewModel : TimelineViewModelBase, ITimelineMediaViewModel
    {
        /// <summary>
        /// Guards the three pending sets below. Event handlers fill them on publisher or background
        /// threads, and UpdateMediaItemState copies and clears them in one locked step so no queued
        /// id is lost between the copy and the clear.
        /// </summary>
        private readonly object _mediaUpdateLock;
        private readonly ISiteManager _siteManager;
        /// <summary>
        /// Every event handler ends by calling Run(false) on this runner, which invokes
        /// UpdateMediaItemState. Handlers therefore only queue work and never fetch data
        /// themselves.
        /// </summary>
        private readonly TimeoutRunner _mediaUpdateRunner;
        /// <summary>
        /// Tail of the chain of background fetch batches. It starts completed so the first
        /// ContinueWith runs at once, and it is only reassigned inside the UI-dispatched lambda in
        /// UpdateMediaItemStateByGuids.
        /// </summary>
        private Task _mediaUpdateTask = Task.CompletedTask;
        /// <summary>
        /// Pending media guids to refetch. A set, so repeated events for the same media collapse
        /// into one fetch.
        /// </summary>
        private readonly HashSet<Guid> _mediaGuidsToUpdate;
        /// <summary>
        /// Pending media guids whose tiles must be removed; filled when media moves away from the
        /// registered patient.
        /// </summary>
        private readonly HashSet<Guid> _mediaGuidsToRemove;
        /// <summary>
        /// Pending integer media keys from finding events. They are converted to guids through
        /// _mediaManager.GetGuidsByKeys only when drained.
        /// </summary>
        private readonly HashSet<int> _mediaIdToUpdate;
        private readonly IMediaManager _mediaManager;
        private readonly IPatientManager _patientManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IUIDispatcherContext _dispatcherContext;

        /// <summary>
        /// Anatomic-region filter. An empty collection lets every item through; otherwise an item
        /// passes when any region's LogicalName appears in its AnatomicRegions.
        /// </summary>
        private readonly ObservableCollection<IAnatomicRegion> _filter = new ObservableCollection<IAnatomicRegion>();
        /// <summary>
        /// Selected classification groups. An empty collection means no classification filtering;
        /// otherwise the mapped classifications of all selected groups are unioned.
        /// </summary>
        private readonly ObservableCollection<MediaClassificationToDisplay> _selectedmediaClassifications = new ObservableCollection<MediaClassificationToDisplay>();
        private readonly ILogger _logger;

        private bool _isDisposed;
        /// <summary>
        /// Set only while UpdateItemsFromItemsSource clears Filter, so FilterItemsChanged skips the
        /// visualization update that Clear would otherwise trigger.
        /// </summary>
        private bool _isFilterSyncDisabled;
        private IEnumerable<IMediaSummaryContainer> _itemsSource;
        /// <summary>
        /// Source snapshot from the last completed generation. It starts empty, is compared with
        /// SequenceEqual to skip needless rebuilds, and supplies the guids to refetch after
        /// extension modules initialize.
        /// </summary>
        private IList<IMediaSummaryContainer> _itemsSinceLastRefresh = new List<IMediaSummaryContainer>();
        /// <summary>
        /// Working snapshot that holds data only between IsNecessaryToGenerateDataStructure and
        /// FinishGenerateDataStructure; it is null otherwise.
        /// </summary>
        private IList<IMediaSummaryContainer> _itemsList;
        /// <summary>
        /// Built on first access to MediaClassifications and then reused.
        /// </summary>
        private ObservableCollection<MediaClassificationToDisplay> _mediaClassifications;

        /// <summary>
        /// Holds finding subscriptions for the registered patient; these are dropped and recreated
        /// in HandleCurrentPatientChanged.
        /// </summary>
        private readonly OwsWeakEventSubscriptionManager _patientRelatedEventSubscriptions;
        /// <summary>
        /// Holds the media-moved subscription, which is independent of the patient and lives until
        /// Dispose.
        /// </summary>
        private readonly OwsWeakEventSubscriptionManager _globalEventSubscriptions;

        /// <summary>
        /// Cached flattened view; null means the next CoverflowsView read builds a new one.
        /// </summary>
        private ICollectionView _coverflowsView;
        /// <summary>
        /// Overwritten during construction, because selecting the first available size sets
        /// ItemSize to 100.
        /// </summary>
        private double _itemSize = 150;
        private bool _isCoverflowsViewSortAscending;

        public TimelineMediaViewModel(ILoggerService loggerService, IDialogService dialogService, IImageRepository imageRepository, IUIDispatcherContext dispatcherContext, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, ISiteManager siteManager, IMediaManager mediaManager, IPatientManager patientManager, IPatientRegistrationManager patientRegistrationManager, IOwsEventAggregator eventAggregator, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, Evvovik.Sidexis.Business.Common.Contracts.Tools.TimeoutRunnerFactory timeoutRunnerFactory)
            : base(loggerService, dialogService, imageRepository, eventAggregator, findingManager, mediaDescriptorNameResolver)
        {
            // The pending sets and the lock exist before any subscription below can deliver an
            // event into them.
            _mediaUpdateLock = new object();
            _mediaGuidsToUpdate = new HashSet<Guid>();
            _mediaGuidsToRemove = new HashSet<Guid>();
            _mediaIdToUpdate = new HashSet<int>();
            _logger = LoggerService.GetLogger(GetType());
            _dispatcherContext = dispatcherContext;

            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaSummaryGateway = mediaSummaryGateway;
            // The runner wraps UpdateMediaItemState; the two numeric arguments are passed through
            // to the factory unchanged.
            _mediaUpdateRunner = timeoutRunnerFactory.Create(UpdateMediaItemState, 500, 5000);

            _siteManager = siteManager;
            _mediaManager = mediaManager;
            _patientManager = patientManager;
            _patientRegistrationManager = patientRegistrationManager;

            _selectedmediaClassifications.Clear();
            // Two separate managers, so a patient change can unsubscribe the patient-scoped events
            // without touching the global media-moved subscription.
            _patientRelatedEventSubscriptions = new OwsWeakEventSubscriptionManager(this, EventAggregator);
            _globalEventSubscriptions = new OwsWeakEventSubscriptionManager(this, EventAggregator);

            // This is async void and runs synchronously up to its first await. The aggregator
            // subscriptions and both CollectionChanged hooks are therefore in place before the
            // constructor continues.
            RegisterAtEventsAsync();
            // Subscribes finding events for the patient registered at construction time. With no
            // registered patient it does nothing, and HandleCurrentPatientChanged subscribes
            // later.
            RegisterForPatientRelatedNotificationsAndEventsAsync(_patientRegistrationManager.RegisteredPatient).RunObserved(false).ConfigureAwait(false);

            // Any change in coverflow structure discards the cached CoverflowsView so it is
            // rebuilt from the current Coverflows.
            CoverflowStructureChanged += HandleCoverFlowsChanged;
            // Each tuple pairs a localized label with a tile edge size: 100, 200 or 300.
            _availableSizes = new List<Tuple<string, double>>
            {
                new Tuple<string, double>(Resources.Label_TileSizeSmall, 100),
                new Tuple<string, double>(Resources.Label_TileSizeMedium, 200),
                new Tuple<string, double>(Resources.Label_TileSizeLarge, 300)
            };
            // Goes through the property setter so its callback runs and ItemSize becomes 100,
            // replacing the field default of 150.
            SelectedSize = AvailableSizes.First();
        }

        public double ItemSize
        {
            get { return _itemSize; }
            set
            {
                // Raises a change notification for ItemSize through the base helper.
                CompareSetRaiseProperty(ref _itemSize, value);
            }
        }

        private readonly List<Tuple<string, double>> _availableSizes;
        public List<Tuple<string, double>> AvailableSizes {
            get {
                return _availableSizes;
            }
        }
        private Tuple<string, double> _selectedSize;
        public Tuple<string, double> SelectedSize {
            get { return _selectedSize; }
            set
            {
                // Passes a callback that copies the numeric part (Item2) of the chosen tuple into
                // ItemSize. A null selection leaves ItemSize at its previous value.
                CompareSetRaiseProperty(ref _selectedSize, value, null, null, "SelectedSize", () => {
                    if (SelectedSize != null)
                    {
                        ItemSize = SelectedSize.Item2;
                    }
                }, this);
            }

        }

        /// <summary>
        /// Lazily builds one view over the items of all coverflows, grouped by GroupName and sorted
        /// by DateTimeToSortBy.
        /// </summary>
        public ICollectionView CoverflowsView
        {
            get
            {
                if (_coverflowsView == null)
                {
                    // The view wraps a new list snapshot of the items. Later changes to Coverflows
                    // are not reflected until HandleCoverFlowsChanged clears the cache.
                    _coverflowsView = CollectionViewSource.GetDefaultView(Coverflows.SelectMany(x => x.Items).ToList());
                    _coverflowsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));

                    // Sort direction follows IsCoverflowsViewSortAscending at build time;
                    // HandleSortDirectionChanged updates an existing view.
                    _coverflowsView.SortDescriptions.Add(new SortDescription("DateTimeToSortBy", IsCoverflowsViewSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));
                }

                return _coverflowsView;
            }
        }

        public bool IsCoverflowsViewSortAscending
        {
            get { return _isCoverflowsViewSortAscending; }
            set
            {
                // Passes HandleSortDirectionChanged as the callback, so toggling the direction
                // re-sorts the current view.
                CompareSetRaiseProperty(ref _isCoverflowsViewSortAscending, value, null, null, () => IsCoverflowsViewSortAscending, HandleSortDirectionChanged, this);
            }
        }

        /// <summary>
        /// Re-sorts the cached view in place when one exists, then raises the coverflow structure
        /// notification. Without a cached view, only the notification is raised and the next build
        /// picks up the new direction.
        /// </summary>
        private void HandleSortDirectionChanged()
        {
            var collectionView = _coverflowsView;
            if (collectionView != null)
            {
                // Clears before adding; otherwise the old descending or ascending description
                // would remain as the primary sort key.
                collectionView.SortDescriptions.Clear();
                collectionView.SortDescriptions.Add(new SortDescription("DateTimeToSortBy", IsCoverflowsViewSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending));

                collectionView.Refresh();
            }

            RaiseCoverflowStructureChanged();
        }

        private void HandleCoverFlowsChanged()
        {
            // Only the cache is cleared; the rebuild happens lazily when the binding rereads
            // CoverflowsView after this notification.
            _coverflowsView = null;
            RaisePropertyChanged("CoverflowsView");
        }

        /// <summary>
        /// Handles both created and deleted findings. Only findings that carry an AssociatedMediaId
        /// and belong to the registered patient (compared by Key against PatientId) queue that
        /// media id for a refetch.
        /// </summary>
        private void OnFindingEventReceived(FindingEventArgument eventArgs)
        {
            var eventDto = eventArgs.FindingDto;
            try
            {
                if (eventDto == null || !eventDto.AssociatedMediaId.HasValue) return;
                var currentPatient = _patientRegistrationManager.RegisteredPatient;
                if (currentPatient == null || currentPatient.Key != eventDto.PatientId) return;

                lock (_mediaUpdateLock)
                {
                    _logger.Debug(string.Format("Received not empty finding '{0}': {1}.", eventDto.Title, eventDto));
                    // A set, so several findings on the same media within one batch cause a single
                    // refetch.
                    _mediaIdToUpdate.Add(eventDto.AssociatedMediaId.Value);
                }

                // Called after the lock is released, so the runner never executes while this
                // handler holds _mediaUpdateLock.
                _mediaUpdateRunner.Run(false);
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a bad event cannot break the
                // publisher's dispatch.
                TraceExecutionException(_logger, ex, "OnFindingEventReceived");
            }
        }

        /// <summary>
        /// Raised on the UI thread after at least one tile has received fresh data in a batch.
        /// </summary>
        internal event EventHandler BrushesUpdated;

        public ObservableCollection<IAnatomicRegion> Filter
        {
            get { return _filter; }
        }

        public IList<MediaClassificationToDisplay> MediaClassifications
        {
            // The nine classification groups are created once and reused for the lifetime of the
            // instance.
            get { return _mediaClassifications ?? (_mediaClassifications = GetDisplayableMediaClassifications()); }
        }

        public IList<MediaClassificationToDisplay> MediaClassificationFilter
        {
            get { return _selectedmediaClassifications; }
        }

        public IEnumerable<IMediaSummaryContainer> ItemsSource
        {
            get { return _itemsSource; }
            // Every assignment, even of the same reference, starts generation. Whether anything is
            // rebuilt is decided by content in IsNecessaryToGenerateDataStructure.
            set
            {
                _itemsSource = value;
                GenerateDataStructure();
            }
        }

        /// <summary>
        /// Regenerates from the current ItemsSource and resets the region filter first. The
        /// classification filter is left unchanged.
        /// </summary>
        public void UpdateItemsFromItemsSource()
        {
            try
            {
                // With no region filter set, there is nothing to clear and no suppression is
                // needed.
                if (Filter.IsNullOrEmpty())
                {
                    GenerateDataStructure();
                    return;
                }

                // The flag stops FilterItemsChanged from running a visualization update for the
                // Clear. The finally block resets it even if Clear throws.
                _isFilterSyncDisabled = true;
                try
                {
                    Filter.Clear();
                }
                finally
                {
                    _isFilterSyncDisabled = false;
                }

                GenerateDataStructure();
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "UpdateItemsFromItemsSource");
            }
        }

        /// <summary>
        /// Only marks every tile as needing a brush update; unlike the dispatched update path, it
        /// does not raise BrushesUpdated.
        /// </summary>
        public void RefreshBrushes()
        {
            foreach (var timelineItemsPerFilter in ItemsDataStructure.Values)
            {
                foreach (var timelineItems in timelineItemsPerFilter)
                {
                    timelineItems.BrushUpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Builds the visible day buckets from ItemsDataStructure using both filters, keyed by the
        /// date part of DateTimeToSortBy. For example, selecting the Ceph and Pan groups yields
        /// CephLat, CephPostAnt, CephOPG, OrthoPANX and Pan; a Pan image dated 14:30 on some day
        /// then lands in that day's midnight bucket.
        /// </summary>
        protected override Dictionary<DateTime, List<TimelineItemViewModelBase>> GetFilteredItems()
        {
            var filteredTimelineItems = new Dictionary<DateTime, List<TimelineItemViewModelBase>>();

            // Flattens the selected groups into one classification list; an empty result disables
            // this filter.
            var mediaClassifications = new List<MediaClassification>();
            foreach (var mediaClassificationToDisplay in MediaClassificationFilter)
                mediaClassifications.AddRange(mediaClassificationToDisplay.MappedMediaClassifications);

            foreach (var groupOfItemViewModelsPerFilter in ItemsDataStructure.Values)
            {
                foreach (var itemViewModelBase in groupOfItemViewModelsPerFilter)
                {
                    if ((mediaClassifications.Count <= 0 || mediaClassifications.Contains(itemViewModelBase.MediaClassification)))
                    {
                        // An item with no matching region LogicalName is excluded only when at
                        // least one region is selected.
                        if ((Filter == null || !Filter.Any()) || (Filter != null && Filter.Any(anatomicRegion => itemViewModelBase.AnatomicRegions.Contains(anatomicRegion.LogicalName))))
                        {
                            if (filteredTimelineItems.ContainsKey(itemViewModelBase.DateTimeToSortBy.Date))
                            {
                                filteredTimelineItems[itemViewModelBase.DateTimeToSortBy.Date].Add(itemViewModelBase);
                            }
                            else
                            {
                                filteredTimelineItems.Add(itemViewModelBase.DateTimeToSortBy.Date, new List<TimelineItemViewModelBase>() { itemViewModelBase });
                            }
                        }
                    }
                }
            }
            return filteredTimelineItems;
        }

        /// <summary>
        /// Snapshots ItemsSource (null becomes empty) into _itemsList. It returns false when the
        /// snapshot equals the previous one element by element and in order. Otherwise it removes
        /// tiles whose Id and Guid pair is absent from the new list and returns true.
        /// </summary>
        protected override bool IsNecessaryToGenerateDataStructure(ISet<Guid> guids)
        {
            _itemsList = _itemsSource?.ToList() ?? new List<IMediaSummaryContainer>();
            if (_itemsList.SequenceEqual(_itemsSinceLastRefresh))
                return false;

            // For an empty source every tile is removed and the empty snapshot is recorded at
            // once.
            if (_itemsList.Count <= 0)
            {
                RemoveTimelineItems(_itemsList);
                _itemsSinceLastRefresh = _itemsList;
            }

            RemoveTimelineItems(_itemsList);
            return true;
        }

        /// <summary>
        /// Creates a tile for each non-null container in _itemsList that has no tile with the same
        /// Id and Guid. Tiles kept by the preceding removal keep their view model and
        /// subscriptions.
        /// </summary>
        protected override void GenerateSpecificDataStructure(ISet<Guid> guids)
        {
            foreach (var timelineItem in _itemsList)
            {
                if (timelineItem == null) continue;

                // Matching needs both Id and Guid. A container whose Guid changed for the same Id
                // gets a new tile, and the old one was already removed because its pair is gone.
                if (ItemsDataStructure.SelectMany(x=> x.Value).Any(timelineItemViewModelBase => timelineItemViewModelBase.Key == timelineItem.Info.Id && timelineItemViewModelBase.AttachedDataGuid == timelineItem.Info.Guid)) continue;

                var timelineMediaItemViewModel = new TimelineMediaItemViewModel(LoggerService, timelineItem, FindingManager, MediaDescriptorNameResolver, _siteManager, ImageRepository)
                {
                    IsLocked = false
                };

                // These subscriptions are undone in both RemoveTimelineItems overloads before a
                // tile leaves the structure.
                timelineMediaItemViewModel.ItemSelectedEvent += OnItemSelectionChanged;
                timelineMediaItemViewModel.TotalSelectionResetRequiredEvent += OnImagePresenterTotalSelectionResetRequired;

                // Buckets by the date part, so all tiles from one day share a key.
                var dateTimeToSortBy = timelineMediaItemViewModel.DateTimeToSortBy.Date;
                if (ItemsDataStructure.ContainsKey(dateTimeToSortBy))
                {
                    ItemsDataStructure[dateTimeToSortBy].Add(timelineMediaItemViewModel);
                }
                else
                {
                    ItemsDataStructure.Add(dateTimeToSortBy, new List<TimelineItemViewModelBase>() { timelineMediaItemViewModel });
                }
            }
        }

        /// <summary>
        /// Stores the snapshot used for the next SequenceEqual comparison and releases the working
        /// list.
        /// </summary>
        protected override void FinishGenerateDataStructure(ISet<Guid> guids)
        {
            _itemsSinceLastRefresh = _itemsList;
            _itemsList = null;
        }

        /// <summary>
        /// Deregistration runs at most once thanks to _isDisposed, while base.Dispose is called on
        /// every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // Fire-and-forget: the handlers are detached synchronously, while the asynchronous
                // unsubscribes may still be pending when Dispose returns.
                DeregisterFromNotificationsAndEventsAsync();

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Queues media guids for a refetch when they concern the registered patient. A null or
        /// Guid.Empty patient guid is accepted for any patient; any other mismatching guid is
        /// ignored, as is an empty guid set.
        /// </summary>
        private void HandleUpdate(Guid? patientGuid, IEnumerable<Guid> mediaGuids, object originalData)
        {
            try
            {
                if (mediaGuids == null) return;

                var currentPatient = _patientRegistrationManager.RegisteredPatient;
                if (currentPatient == null) return;

                if (patientGuid.HasValue && currentPatient.Guid != patientGuid.Value)
                {
                    if (Guid.Empty != patientGuid.GetValueOrDefault()) return;
                }

                // Duplicate guids collapse here, so the emptiness check counts distinct media.
                var guidSet = new HashSet<Guid>(mediaGuids);
                if (guidSet.Count <= 0) return;

                lock (_mediaUpdateLock)
                {
                    _logger.Debug(string.Format("HandleUpdate received not empty '{0}': {1}.", originalData.GetType().FullName, originalData));
                    _mediaGuidsToUpdate.AddRange(guidSet);
                }

                _mediaUpdateRunner.Run(false);
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "HandleUpdate");
            }
        }

        /// <summary>
        /// Queues every media from the last refreshed snapshot, so each shown tile is refetched
        /// once the extension modules are ready.
        /// </summary>
        private void HandleExtensionModulesInitializedNotification(ModulesInitializedEventArgs args)
        {
            try
            {
                lock (_mediaUpdateLock)
                {
                    var ignoredMediaGuids = _itemsSinceLastRefresh.Select(container => container.Info.Guid);
                    _mediaGuidsToUpdate.AddRange(ignoredMediaGuids);
                }

                _mediaUpdateRunner.Run(false);
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "HandleExtensionModulesInitializedNotification");
            }
        }

        /// <summary>
        /// Shared handler for both filter collections. It recomputes the visible timeline unless
        /// UpdateItemsFromItemsSource is clearing Filter.
        /// </summary>
        private void FilterItemsChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            try
            {
                if (_isFilterSyncDisabled) return;

                NeedsResetFocus = true;

                UpdateVisualizationDataStructure();
                RaisePropertyChanged("MediaClassificationFilter");
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "FilterItemsChanged");
            }
        }

        /// <summary>
        /// Drains all three pending sets under the lock, resolves finding media keys to guids
        /// outside the lock, and merges them with the queued guids before handing them to
        /// UpdateMediaItemStateByGuids. For example, keys {7} that resolve to guid A, plus queued
        /// guids {A, B}, yield the update list [A, B].
        /// </summary>
        private void UpdateMediaItemState()
        {
            try
            {
                List<int> mediaIdToUpdate;
                List<Guid> mediaGuidsToUpdate;
                List<Guid> guidsToRemove;

                lock (_mediaUpdateLock)
                {
                    mediaIdToUpdate = _mediaIdToUpdate.ToList();
                    mediaGuidsToUpdate = _mediaGuidsToUpdate.ToList();
                    // Copies are taken and the sets cleared inside the same lock, so events
                    // arriving afterwards start a new batch.
                    guidsToRemove = _mediaGuidsToRemove.Distinct().ToList();

                    _mediaIdToUpdate.Clear();
                    _mediaGuidsToUpdate.Clear();
                    _mediaGuidsToRemove.Clear();
                }

                // GetGuidsByKeys is called outside the lock so slow lookups do not block the event
                // handlers.
                var guidsToUpdate = _mediaManager.GetGuidsByKeys(mediaIdToUpdate).Concat(mediaGuidsToUpdate).Distinct().ToList();
                UpdateMediaItemStateByGuids(guidsToUpdate, guidsToRemove);
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "UpdateMediaItemState");
            }
        }

        /// <summary>
        /// Removes every tile whose Id and Guid pair has no match in the new list. It walks both
        /// levels backward so removals do not shift indexes still to be visited, and it drops day
        /// buckets that become empty.
        /// </summary>
        private void RemoveTimelineItems(IList<IMediaSummaryContainer> newItemsList)
        {
            for (var i = ItemsDataStructure.Count - 1; i >= 0; i--)
            {
                var timelineTimePerFilter = ItemsDataStructure.ElementAt(i);
                for (var j = timelineTimePerFilter.Value.Count - 1; j >= 0; j--)
                {
                    var timelineItemViewModel = timelineTimePerFilter.Value[j];
                    if (newItemsList.Any(mediaSummaryContainer => timelineItemViewModel.Key == mediaSummaryContainer.Info.Id && timelineItemViewModel.AttachedDataGuid == mediaSummaryContainer.Info.Guid))
                        continue;

                    // Deselects before detaching, so the selection change is still reported
                    // through the handlers that are about to be removed.
                    if (timelineItemViewModel.IsSelected)
                    {
                        timelineItemViewModel.IsSelected = false;
                    }

                    timelineItemViewModel.TotalSelectionResetRequiredEvent -= OnImagePresenterTotalSelectionResetRequired;
                    timelineItemViewModel.ItemSelectedEvent -= OnItemSelectionChanged;

                    timelineTimePerFilter.Value.Remove(timelineItemViewModel);
                }

                if (timelineTimePerFilter.Value.Count <= 0)
                {
                    ItemsDataStructure.Remove(timelineTimePerFilter.Key);
                }
            }
        }

        /// <summary>
        /// Same traversal as the list overload, but a tile is removed when its AttachedDataGuid is
        /// in the given set, regardless of Id.
        /// </summary>
        private void RemoveTimelineItems(ICollection<Guid> toRemove)
        {
            for (var i = ItemsDataStructure.Count - 1; i >= 0; i--)
            {
                var timelineTimePerFilter = ItemsDataStructure.ElementAt(i);
                for (var j = timelineTimePerFilter.Value.Count - 1; j >= 0; j--)
                {
                    var timelineItemViewModel = timelineTimePerFilter.Value[j];
                    if (!toRemove.Contains(timelineItemViewModel.AttachedDataGuid))
                        continue;

                    if (timelineItemViewModel.IsSelected)
                    {
                        timelineItemViewModel.IsSelected = false;
                    }

                    timelineItemViewModel.TotalSelectionResetRequiredEvent -= OnImagePresenterTotalSelectionResetRequired;
                    timelineItemViewModel.ItemSelectedEvent -= OnItemSelectionChanged;

                    timelineTimePerFilter.Value.Remove(timelineItemViewModel);
                }

                if (timelineTimePerFilter.Value.Count <= 0)
                {
                    ItemsDataStructure.Remove(timelineTimePerFilter.Key);
                }
            }
        }

        /// <summary>
        /// Applies one drained batch. On the UI thread it intersects the requested guids with the
        /// guids of tiles already shown. Guids without a tile are dropped here, so this path only
        /// refreshes or removes existing tiles and never creates new ones.
        /// </summary>
        private void UpdateMediaItemStateByGuids(IEnumerable<Guid> guidListToAddOrUpdate, IEnumerable<Guid> guidListToRemove)
        {
            _logger.Debug("UpdateMediaItemStateByGuids: media to add/update " + string.Join(", ", guidListToAddOrUpdate) +
                ", remove " + string.Join(", ", guidListToRemove));

            _dispatcherContext.BeginInvoke(() =>
            {
                // The tile list is captured at this point and passed through to the final update,
                // which matches containers against these tiles.
                var timelineItemViewModels = ItemsDataStructure.Values.SelectMany(timelineItemViewModelBases => timelineItemViewModelBases).ToList();

                var intersectedGuidsToAddOrUpdate = timelineItemViewModels.Select(timelineItemViewModelBase => timelineItemViewModelBase.AttachedDataGuid).Intersect(guidListToAddOrUpdate).ToList();
                var intersectedGuidsToRemove = timelineItemViewModels.Select(timelineItemViewModelBase => timelineItemViewModelBase.AttachedDataGuid).Intersect(guidListToRemove).ToList();

                var performAddOrUpdate = intersectedGuidsToAddOrUpdate.Any();
                var performRemove = intersectedGuidsToRemove.Any();

                // Returns without fetching anything when nothing intersects. For example,
                // finding events for media that this view does not show end here.
                if (!performAddOrUpdate && !performRemove) return;

                // Chained after the previous batch's fetch (only set on the UI thread), so batches still
                // run one at a time and are applied in order, as they were on the timeout runner.
                _mediaUpdateTask = _mediaUpdateTask.ContinueWith(_ =>
                {
                    try
                    {
                        IList<IMediaSummaryContainer> addOrUpdateContainer = null;
                        if (performAddOrUpdate)
                        {
                            // Summaries are fetched and containers built on a background thread.
                            // Only the cheap mutation of the view models is marshalled to the UI thread.
                            var mediaSummarySet = _mediaSummaryGateway.GetSummarySet(intersectedGuidsToAddOrUpdate);
                            addOrUpdateContainer = _mediaSummaryContainerBuilder.BuildContainer(mediaSummarySet, true).ToList();
                        }

                        // A second dispatch is needed because the continuation runs on a
                        // thread-pool thread, while tiles may only be changed on the UI thread.
                        _dispatcherContext.BeginInvoke(() =>
                        {
                            PerformDispatchedUpdate(timelineItemViewModels, performAddOrUpdate, addOrUpdateContainer, performRemove, intersectedGuidsToRemove);
                        });
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are caught inside the continuation, so the task completes
                        // normally and later batches chained onto _mediaUpdateTask still run.
                        TraceExecutionException(_logger, ex, "UpdateMediaItemStateByGuids");
                    }
                }, TaskScheduler.Default);
            });
        }

        /// <summary>
        /// Removals run before updates, so a guid that is both removed and refreshed in the same
        /// batch ends up without a tile in the structure.
        /// </summary>
        private void PerformDispatchedUpdate(IEnumerable<TimelineItemViewModelBase> timelineItemViewModels, bool performAddOrUpdate, ICollection<IMediaSummaryContainer> toAddOrUpdate, bool performRemove, IList<Guid> toRemove)
        {
            if (performRemove)
            {
                RemoveTimelineItems(toRemove);
            }

            if (performAddOrUpdate)
            {
                UpdateMediaItemStateByGuidsInDispatchedContext(timelineItemViewModels, toAddOrUpdate);
            }
        }

        /// <summary>
        /// Gives each tile whose AttachedDataGuid matches a fetched container the new data. Only
        /// TimelineMediaItemViewModel instances receive AttachData, but every matched tile is
        /// flagged for a brush update. BrushesUpdated is raised once per batch, and only if
        /// something matched.
        /// </summary>
        private void UpdateMediaItemStateByGuidsInDispatchedContext(IEnumerable<ITimelineItemViewModelBase> timelineItemViewModels, ICollection<IMediaSummaryContainer> containers)
        {
            try
            {
                var performUpdate = false;
                foreach (var timelineItemViewModel in timelineItemViewModels)
                {
                    var newMediaSummaryContainer = containers.FirstOrDefault(mediaSummaryContainer => mediaSummaryContainer.Info.Guid == timelineItemViewModel.AttachedDataGuid);
                    if (newMediaSummaryContainer != null)
                    {
                        (timelineItemViewModel as TimelineMediaItemViewModel)?.AttachData(newMediaSummaryContainer);

                        timelineItemViewModel.BrushUpdateRequired = true;
                        performUpdate = true;
                    }
                }

                if (performUpdate)
                {
                    BrushesUpdated?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "UpdateMediaItemStateByGuidsInDispatchedContext");
            }
        }

        /// <summary>
        /// Defines the nine user-facing classification groups, each mapping one label to one or
        /// more MediaClassification values that GetFilteredItems unions when the group is selected.
        /// </summary>
        private ObservableCollection<MediaClassificationToDisplay> GetDisplayableMediaClassifications()
        {
            return new ObservableCollection<MediaClassificationToDisplay>
            {
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_3D,
                    MappedMediaClassifications = new List<MediaClassification>
                    {
                        MediaClassification.ThreeD
                    }
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Pan,
                    MappedMediaClassifications = new List<MediaClassification>() 
                    {
                        MediaClassification.Pan
                    }
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_IO,
                    MappedMediaClassifications = MediaClassificationSets.GetIntraoralXRaySet()
                },
                 new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Ceph,
                    MappedMediaClassifications = new List<MediaClassification>
                    {
                        MediaClassification.CephLat,
                        MediaClassification.CephPostAnt,
                        MediaClassification.CephOPG,
                        MediaClassification.OrthoPANX
                    }
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Photo,
                    MappedMediaClassifications = MediaClassificationSets.GetPhotoSet()
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Plan,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.Plan
                    }
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_ViewSet,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.ViewSet
                    }
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_CadCam,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.CadMeasurement
                    }
                },
                new MediaClassificationToDisplay
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Other,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.Ambulatory,
                        MediaClassification.AmbulatoryDocument,
                        MediaClassification.Decay,
                        MediaClassification.Dental,
                        MediaClassification.Diagnosis,
                        MediaClassification.DiagnosisDocument,
                        MediaClassification.EndoPA,
                        MediaClassification.EndoPhoto,
                        MediaClassification.ImplantPhoto,
                        MediaClassification.Ortho,
                        MediaClassification.OrthoPhoto,
                        MediaClassification.Panorama,
                        MediaClassification.Radiology,
                        MediaClassification.Video,
                        MediaClassification.Unknown
                    }
                }
            };
        }

        /// <summary>
        /// Subscribes patient changes on a background thread and module initialization on the
        /// publisher thread, hooks both filter collections, and then asynchronously subscribes to
        /// media moves.
        /// </summary>
        private async void RegisterAtEventsAsync()
        {
            EventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(HandleCurrentPatientChanged, OwsThreadOption.BackgroundThread, false);
            EventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(HandleExtensionModulesInitializedNotification, OwsThreadOption.PublisherThread, false);

            _filter.CollectionChanged += FilterItemsChanged;
            _selectedmediaClassifications.CollectionChanged += FilterItemsChanged;

            await _globalEventSubscriptions.SubscribeAsync<MediaMovedEvent, MediaMovedArgument>(OnMediaMovedEventReceived, CancellationToken.None, OwsThreadOption.PublisherThread).ConfigureAwait(false);
        }

        /// <summary>
        /// The patient Guid is passed to each subscription so only that patient's finding events
        /// arrive. Created and deleted findings share one handler path.
        /// </summary>
        private async Task RegisterForPatientRelatedNotificationsAndEventsAsync(IPatientModel currentPatient)
        {
            if (currentPatient == null) return;

            await _patientRelatedEventSubscriptions.SubscribeAsync<FindingCreatedEvent, FindingCreatedEventArgument>(OnFindingEventReceived, currentPatient.Guid, CancellationToken.None, OwsThreadOption.PublisherThread).ConfigureAwait(false);
            await _patientRelatedEventSubscriptions.SubscribeAsync<FindingDeletedEvent, FindingDeletedEventArgument>(OnFindingDeletedEventReceived, currentPatient.Guid, CancellationToken.None, OwsThreadOption.PublisherThread).ConfigureAwait(false);
        }

        /// <summary>
        /// Media moved away from the registered patient is queued for removal, and media moved to
        /// that patient is queued for refetch. When the patient matches neither side, nothing is
        /// queued and the runner is not triggered.
        /// </summary>
        private void OnMediaMovedEventReceived(MediaMovedArgument moveArgs)
        {
            try
            {
                if (moveArgs.MediaGuids.IsNullOrEmpty()) return;

                var currentPatient = _patientRegistrationManager.RegisteredPatient;
                if (currentPatient == null) return;

                var performUpdate = false;

                lock (_mediaUpdateLock)
                {
                    if (currentPatient.Guid == moveArgs.PreviousPatient)
                    {
                        _mediaGuidsToRemove.AddRange(moveArgs.MediaGuids);
                        performUpdate = true;
                    }
                    else if (currentPatient.Guid == moveArgs.NewPatient)
                    {
                        _mediaGuidsToUpdate.AddRange(moveArgs.MediaGuids);
                        performUpdate = true;
                    }
                }

                if (performUpdate)
                    _mediaUpdateRunner.Run(false);
            }
            catch (Exception ex)
            {
                TraceExecutionException(_logger, ex, "OnMediaMovedEventReceived");
            }
        }

        /// <summary>
        /// A deleted finding is handled like a created one: the associated media is refetched so
        /// its tile reflects the remaining findings.
        /// </summary>
        private void OnFindingDeletedEventReceived(FindingEventArgument eventArgument)
        {
            OnFindingEventReceived(eventArgument);
        }

        /// <summary>
        /// Detaches the synchronous handlers first, so no filter change or aggregator callback
        /// arrives during the awaited unsubscribes. Each manager is disposed only after its own
        /// unsubscribe completes.
        /// </summary>
        private async void DeregisterFromNotificationsAndEventsAsync()
        {
            _selectedmediaClassifications.CollectionChanged -= FilterItemsChanged;
            _filter.CollectionChanged -= FilterItemsChanged;

            EventAggregator.GetEvent<PatientRegistrationChangedEvent>().Unsubscribe(HandleCurrentPatientChanged);
            EventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Unsubscribe(HandleExtensionModulesInitializedNotification);

            await _globalEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            _globalEventSubscriptions.Dispose();

            await _patientRelatedEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            _patientRelatedEventSubscriptions.Dispose();
        }

        /// <summary>
        /// Without a previous patient there are no patient-scoped subscriptions to drop.
        /// </summary>
        private async Task DeregisterFromPatientRelatedNotificationsAndEventsAsync(IPatientModel previousPatient)
        {
            if (previousPatient != null)
            {
                await _patientRelatedEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs on a background thread. Awaiting the deregistration before registering ensures the
        /// previous patient's subscriptions are gone before the new patient's are added.
        /// </summary>
        private async void HandleCurrentPatientChanged(PatientRegistrationChangedEventArgs eventArgs)
        {
            await DeregisterFromPatientRelatedNotificationsAndEventsAsync(eventArgs.Previous);
            await RegisterForPatientRelatedNotificationsAndEventsAsync(eventArgs.Current);
        }
    }
}
