/*
 * Keeps a timeline's media list in step with a catalog model's media list. When a model is set, or
 * its list raises a change, the change is turned into containers by the builder and filtered by
 * deletion state. The resulting add and remove lists are then applied on the UI dispatcher inside
 * one bulk change, after which HasItems, the session structure and the media timeline are
 * refreshed. Selection changes from the media timeline and the session timeline both go to one
 * overridable hook. A patient registration change raises ResetSelectionRequired and empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Evvovik.Business.MediaManagement;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaManagement;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Baseviewmodel for the different catalogs with timeline.
    /// </summary>
    public abstract class MediaCatalogViewModelBase<TModel> : ViewModelBase<TModel>
        where TModel : MediaCatalogModelBase
    {
        private readonly IMediaSummaryContainerBuilder _containerBuilder;

        private readonly TimelineViewModel _timelineViewModel;

        private readonly IUIDispatcherContext _dispatcherContext;

        /// <summary>
        /// Backing list handed to the media timeline as its ItemsSource; the constructor gives it
        /// an action that asks the media timeline to reread that source.
        /// </summary>
        private readonly ChangeActionList<IMediaSummaryContainer> _timelineItems;

        private bool _hasItems;

        public event EventHandler ResetSelectionRequired = delegate { };

        /// <summary>
        /// Indicates if there are snapshots/sessions/videos.
        /// </summary>
        public bool HasItems
        {
            get
            {
                return _hasItems;
            }
            set
            {
                CompareSetRaiseProperty(ref _hasItems, value, () => HasItems);
            }
        }

        /// <summary>
        /// Viewmodel of the timeline control.
        /// </summary>
        public TimelineViewModel TimelineViewModel
        {
            get
            {
                return _timelineViewModel;
            }
        }

        /// <summary>
        /// .ctor
        /// </summary>
        protected MediaCatalogViewModelBase(IOwsEventAggregator eventAggregator, IMediaSummaryContainerBuilder containerBuilder, TimelineViewModel timelineViewModel, IUIDispatcherContext dispatcherContext)
        {
            _containerBuilder = containerBuilder;

            // Delivery is requested on the UI thread because the handler edits _timelineItems
            // directly instead of going through the dispatcher.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientRegistrationChanged, OwsThreadOption.UIThread, false);

            _timelineItems = new ChangeActionList<IMediaSummaryContainer>(() =>
            {
                _timelineViewModel.TimelineMediaViewModel.UpdateItemsFromItemsSource();
            });

            _timelineViewModel = timelineViewModel;

            _dispatcherContext = dispatcherContext;

            _timelineViewModel.TimelineMediaViewModel.ItemsSource = _timelineItems;

            _timelineViewModel.TimelineMediaViewModel.SelectedItems.CollectionChanged += OnTimelineMediaSelectedItemsCollectionChanged;
            _timelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged += OnTimelineSessionSelectedItemsCollectionChanged;
        }

        protected override void ModelChanged(TModel oldModel, TModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            // Unhooking the old model stops a replaced model from still pushing changes into this
            // timeline.
            if (oldModel != null)
            {
                oldModel.MediaGuidListChanged -= HandleItemsCollectionChanged;
            }

            if (newModel != null)
            {
                newModel.MediaGuidListChanged += HandleItemsCollectionChanged;
                // A Clear action with null lists skips the builder and schedules an emptying of
                // the timeline, so a newly set model starts from an empty list.
                GenerateDataStructure(new NotifyListChangedEventArgs<IMediaSummary>(NotifyListChangedAction.Clear, null, null));
            }
        }

        private void HandleItemsCollectionChanged(object sender, NotifyListChangedEventArgs<IMediaSummary> e)
        {
            GenerateDataStructure(e);
        }

        /// <summary>
        /// Method to handle changes of <see cref="IMediaSummaryContainer"/> items.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        private void GenerateDataStructure(NotifyListChangedEventArgs<IMediaSummary> e)
        {
            var toAdd = new List<IMediaSummaryContainer>();
            var toRemove = new List<IMediaSummaryContainer>();

            // For Clear, the builder is not called and toAdd and toRemove stay empty.
            if (e.Action != NotifyListChangedAction.Clear)
            {
                // Containers are kept only if they are visible under the current
                // MediaFilter.ShowDeletedData setting; the same filter is applied to the removed
                // items on the next line.
                toAdd = _containerBuilder.BuildContainer(e.AddedItems, true).Where(mediaSummaryContainer => mediaSummaryContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData)).ToList();
                var mediaItems = _containerBuilder.BuildContainer(e.RemovedItems, true).Where(mediaSummaryContainer => mediaSummaryContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData)).ToList();

                // Removal uses the instances already in _timelineItems whose Guid and Hash both
                // match, so a removed summary whose hash differs from the timeline's copy leaves
                // that item in place.
                if (mediaItems.Count > 0)
                {
                    // here we cannot create a correct deep copy with the placed session as we only have the item guids, so use the items if the guid exists
                    toRemove = _timelineItems.Where(item => mediaItems.Any(mediaSummaryContainer => mediaSummaryContainer.Info.Guid == item.Info.Guid && mediaSummaryContainer.Info.Hash == item.Info.Hash)).ToList();
                }

                // cancel timeline generation if there are no changes
                if (toRemove.Any() == false && toAdd.Any() == false)
                {
                    // With nothing to add or remove, no UI work is scheduled at all.
                    return;
                }
            }

            // The two lists are captured by the closure and applied later on the UI context, so
            // every edit made here reaches _timelineItems on that context.
            _dispatcherContext.BeginInvoke(() =>
            {
                UpdateTimelineInUiContext(e.Action == NotifyListChangedAction.Clear, toAdd, toRemove);
            });
        }

        /// <summary>
        /// Applies a computed change set to the timeline; the clear flag takes precedence, and when
        /// it is set both lists are ignored.
        /// </summary>
        private void UpdateTimelineInUiContext(bool clearTimeline, List<IMediaSummaryContainer> toAdd, List<IMediaSummaryContainer> toRemove)
        {
            // All edits run inside one bulk change scope, which is disposed before the refresh
            // calls below.
            using (_timelineItems.BeginBulkChange())
            {
                if (clearTimeline)
                {
                    _timelineItems.Clear();
                }
                else
                {
                    if (toRemove.Any())
                    {
                        // Removals run before additions, so an item that appears in both lists
                        // ends up present as the newly built container.
                        toRemove.ForEach(mediaSummaryContainer =>
                        {
                            _timelineItems.Remove(mediaSummaryContainer);
                        });
                    }

                    if (toAdd.Any())
                    {
                        _timelineItems.AddRange(toAdd);
                    }
                }
            }

            // HasItems is recomputed from the list after the edits, so it is false when the
            // timeline ends up empty.
            HasItems = _timelineItems.Any();

            // The session structure is rebuilt first; then the media timeline is marked to reset
            // focus and reread from its source.
            _timelineViewModel.TimelineSessionViewModel.GenerateDataStructure();

            _timelineViewModel.TimelineMediaViewModel.NeedsResetFocus = true;
            _timelineViewModel.TimelineMediaViewModel.UpdateItemsFromItemsSource();
        }

        /// <summary>
        /// Implemented by each catalog to handle a single container.
        /// </summary>
        public abstract void MediaRegister(object sender, OwsValueEventArgs<IMediaSummaryContainer> args);

        /// <summary>
        /// Will trigger when the <see cref="TimelineMediaViewModel.SelectedItems"/> change.
        /// </summary>
        internal virtual void OnSelectedItemsChanged()
        {
        }

        private void OnTimelineMediaSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArg)
        {
            OnSelectedItemsChanged();
        }

        private void OnTimelineSessionSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArg)
        {
            OnSelectedItemsChanged();
        }

        /// <summary>
        /// Patient changed, requests a selection reset and clears the timeline.
        /// </summary>
        /// <param name="obj">Event arguments.</param>
        internal virtual void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs obj)
        {
            // The selection reset is raised before the list is cleared, and the clear runs on the
            // calling thread without a bulk change.
            OnResetSelectionRequired();
            _timelineItems.Clear();
        }

        internal void OnResetSelectionRequired()
        {
            // The event field starts with an empty delegate, and the null-conditional call also
            // covers the case where it is later set to null.
            ResetSelectionRequired?.Invoke(this, EventArgs.Empty);
        }
    }
}
