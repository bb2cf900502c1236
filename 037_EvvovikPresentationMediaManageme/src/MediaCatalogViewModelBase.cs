/*
 * Base view model that mirrors a model's media summary list into the items of a timeline. When the
 * model is replaced, the list-changed event moves from the old model to the new one. Each list
 * change is dispatched to the UI context and rebuilds the timeline items by diffing fresh
 * containers against the current ones. A patient change clears the items and raises
 * ResetSelectionRequired so views can drop their selections. Derived classes supply MediaRegister
 * and may react to selection changes in either timeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement
{
  public abstract class MediaCatalogViewModelBase<TModel> : ViewModelBase<TModel>, IMediaCatalogViewModelBase<TModel>
    where TModel : class, IMediaCatalogModelBase
  {
    private readonly IMediaSummaryContainerBuilder _containerBuilder;
    private readonly TimelineViewModel _timelineViewModel;
    private readonly IUIDispatcherContext _dispatcherContext;
    /// <summary>
    /// Shared with the timeline as its ItemsSource, so the timeline reads from this list object.
    /// </summary>
    private readonly ChangeActionList<IMediaSummaryContainer> _timelineItems;
    private bool _hasItems;

    /// <summary>
    /// Starts with an empty handler, so raising the event needs no null check even when nobody has
    /// subscribed.
    /// </summary>
    public event EventHandler ResetSelectionRequired = (sender, args) => { };

    protected MediaCatalogViewModelBase(
      IOwsEventAggregator eventAggregator,
      IMediaSummaryContainerBuilder containerBuilder,
      TimelineViewModel timelineViewModel,
      IUIDispatcherContext dispatcherContext)
    {
      _containerBuilder = containerBuilder;

      eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientChanged, VelnoLin.Tools.Extensions.Events.Contracts.OwsThreadOption.UIThread);

      // The callback reads _timelineViewModel each time it runs, so it uses the value assigned a
      // few lines below.
      _timelineItems = new ChangeActionList<IMediaSummaryContainer>(() =>
      {
        _timelineViewModel.TimelineMediaViewModel.UpdateItemsFromItemsSource();
      });

      _timelineViewModel = timelineViewModel;
      _dispatcherContext = dispatcherContext;
      _timelineViewModel.TimelineMediaViewModel.ItemsSource = _timelineItems;

      // Selection changes in both the media timeline and the session timeline go to the same hook.
      _timelineViewModel.TimelineMediaViewModel.SelectedItems.CollectionChanged += (e, o) => OnSelectedItemsChanged();
      _timelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged += (e, o) => OnSelectedItemsChanged();
    }

    public abstract void MediaRegister(object sender, OwsValueEventArgs<IMediaSummaryContainer> args);

    public TimelineViewModel TimelineViewModel => _timelineViewModel;

    public bool HasItems
    {
      get { return _hasItems; }
      set { CompareSetRaiseProperty(ref _hasItems, value, () => HasItems); }
    }

    internal virtual void OnSelectedItemsChanged()
    {
    }

    /// <summary>
    /// Items from the previous patient are removed before anything new is loaded.
    /// </summary>
    internal virtual void OnPatientChanged(OwsValueChangedEventArgs<IPatientModel> eventArgs)
    {
      _timelineItems.Clear();
      OnResetSelectionRequired();
    }

    internal void OnResetSelectionRequired()
    {
      ResetSelectionRequired(this, EventArgs.Empty);
    }

    protected override void ModelChanged(TModel oldModel, TModel newModel)
    {
      base.ModelChanged(oldModel, newModel);

      // Detaching from the old model stops its list changes from rebuilding this view model's
      // timeline.
      if (oldModel != null)
      {
        oldModel.MediaSummaryListChanged -= ModelOnMediaSummaryListChanged;
      }

      if (newModel != null)
      {
        newModel.MediaSummaryListChanged += ModelOnMediaSummaryListChanged;

        // A new model that already has summaries is shown at once instead of waiting for its next
        // list change.
        if (newModel.MediaSummaryListCount > 0)
        {
          GenerateDataStructure();
        }
      }
    }

    private void ModelOnMediaSummaryListChanged()
    {
      // The rebuild changes the collection bound to the timeline, so it runs through the UI
      // dispatcher context.
      _dispatcherContext.Invoke(GenerateDataStructure);
    }

    private void GenerateDataStructure()
    {
      IMediaSummarySet mediaSummarySet = Model.MediaSummaryList;
      // Containers hidden by their deletion state under MediaFilter.ShowDeletedData are dropped
      // before the diff.
      var mediaItems = _containerBuilder.BuildContainer(mediaSummarySet, true).Where(mediaSummaryContainer => mediaSummaryContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData)).ToList();

      // Two items count as the same only when both Hash and Guid match. With timeline {A(h1,g1)}
      // and a build of {A'(h2,g1), B(h3,g2)}, A is removed and A' and B are added, so a changed
      // medium is replaced even though its guid stays the same.
      var itemsToRemove = _timelineItems.Where(item => mediaItems.All(mediaSummaryContainer => mediaSummaryContainer.Info.Hash != item.Info.Hash || mediaSummaryContainer.Info.Guid != item.Info.Guid)).ToList();
      var itemsToAdd = mediaItems.Where(item => _timelineItems.All(mediaSummaryContainer => mediaSummaryContainer.Info.Hash != item.Info.Hash || mediaSummaryContainer.Info.Guid != item.Info.Guid)).ToList();

      // Removals and additions happen inside one bulk-change scope, which ends when the using
      // block disposes it.
      using (_timelineItems.BeginBulkChange())
      {
        if (itemsToRemove.Any())
        {
          itemsToRemove.ForEach(mediaSummaryContainer => _timelineItems.Remove(mediaSummaryContainer));
        }

        if (itemsToAdd.Any())
        {
          _timelineItems.AddRange(itemsToAdd);
        }
      }

      // HasItems is computed after the diff, so it reflects the updated list.
      HasItems = _timelineItems.Any();
      _timelineViewModel.TimelineSessionViewModel.GenerateDataStructure();

      // The media timeline is marked for a focus reset and then told to reread its items source.
      _timelineViewModel.TimelineMediaViewModel.NeedsResetFocus = true;

      _timelineViewModel.TimelineMediaViewModel.UpdateItemsFromItemsSource();
    }
  }
}
