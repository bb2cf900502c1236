/*
 * Loads exportable image views as thumbnails into an "available" list and lets the user move items
 * between that list and a "chosen" list. It then confirms or cancels the export through the
 * workflow view model. Both lists are plain lists wrapped by default collection views, so every
 * change is made on the list and followed by a view Refresh. Filenames of chosen items are rebuilt
 * whenever membership changes or the anonymize or format option changes. Until StartLoading
 * completes without a fault, every command except cancel stays disabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Data;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.ExportModule.Util;
using Evvovik.Export.Resources.Properties;

namespace Evvovik.ExportModule.ExportItemChooser
{
  public class ExportItemChooserViewModel : ViewModelBase
  {
    private readonly IExportWorkflowViewModel _exportWorkflowViewModel;
    private readonly IExportOptionsViewModel _exportOptionsViewModel;
    private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
    private readonly Func<IProgressSequence> _progressSequenceFactory;
    /// <summary>
    /// Plain lists raise no change notifications, so each method that mutates one refreshes the
    /// matching view afterwards.
    /// </summary>
    private readonly List<ExportItemViewModel> _availableExportItems;
    private readonly List<ExportItemViewModel> _chosenExportItems;
    private readonly ICollectionView _availableExportItemsView;
    private readonly ICollectionView _chosenExportItemsView;
    /// <summary>
    /// Stays false if thumbnail rendering faults, which keeps the move and confirm commands
    /// disabled for good.
    /// </summary>
    private bool _isLoadingFinished;

    private readonly IOwsUICommand addSelectionToExportCommand;
    private readonly IOwsUICommand removeSelectionFromExportCommand;
    private readonly IOwsUICommand removeAllSelectedItemsFromExportCommand;
    private readonly IOwsUICommand addAllAvailableItemsToExportCommand;
    private readonly IOwsUICommand cancelExportCommand;
    private readonly IOwsUICommand confirmExportCommand;

    public ExportItemChooserViewModel(
      IExportWorkflowViewModel exportWorkflowViewModel,
      IExportOptionsViewModel exportOptionsViewModel,
      Func<IProgressSequence> progressSequenceFactory)
    {
      _exportWorkflowViewModel = exportWorkflowViewModel;
      _exportOptionsViewModel = exportOptionsViewModel;
      _progressSequenceFactory = progressSequenceFactory;
      _notifyPropertyChangedListener = new NotifyPropertyChangedListener();
      _availableExportItems = new List<ExportItemViewModel>();
      // GetDefaultView returns the view that bindings to this same list use, so the sort set here
      // applies in the UI.
      _availableExportItemsView = CollectionViewSource.GetDefaultView(_availableExportItems);
      _availableExportItemsView.SortDescriptions.Add(
        new SortDescription($"{nameof(ExportItemViewModel.DisplayName)}", ListSortDirection.Ascending));
      _availableExportItemsView.SortDescriptions.Add(
        new SortDescription($"{nameof(ExportItemViewModel.DisplayName)}", ListSortDirection.Ascending));
      _chosenExportItems = new List<ExportItemViewModel>();
      _chosenExportItemsView = CollectionViewSource.GetDefaultView(_chosenExportItems);
      // FileName is assigned by UpdateFilenamesOfChosenItems, so the chosen list's order follows
      // the generated names and changes after each rename pass.
      _chosenExportItemsView.SortDescriptions.Add(
        new SortDescription($"{nameof(ExportItemViewModel.FileName)}", ListSortDirection.Ascending));
      IsLoadingFinished = false;

      // The four move commands reuse two helpers with source and destination swapped, so "add" and
      // "remove" differ only in argument order.
      addSelectionToExportCommand = new OwsUICommand(cmd => MoveSelectedItems(_availableExportItems, _chosenExportItems),
                                                     cmd => CanMoveSelectedItems(_availableExportItems));
      removeSelectionFromExportCommand =
        new OwsUICommand(cmd => MoveSelectedItems(_chosenExportItems, _availableExportItems),
                         cmd => CanMoveSelectedItems(_chosenExportItems));
      addAllAvailableItemsToExportCommand =
        new OwsUICommand(cmd => MoveAllItems(_availableExportItems, _chosenExportItems),
                         cmd => CanMoveAllItems(_availableExportItems));
      removeAllSelectedItemsFromExportCommand =
        new OwsUICommand(cmd => MoveAllItems(_chosenExportItems, _availableExportItems),
                         cmd => CanMoveAllItems(_chosenExportItems));
      // Anonymize and the export format are passed to SetFilename through the options object, so a
      // change to either regenerates every chosen filename.
      _notifyPropertyChangedListener.Attach(_exportOptionsViewModel,
        options => _exportOptionsViewModel.Anonymize, UpdateFilenamesOfChosenItems);
      _notifyPropertyChangedListener.Attach(_exportOptionsViewModel,
        options => _exportOptionsViewModel.SelectedExportFormat, UpdateFilenamesOfChosenItems);
      // An export error only affects whether confirm is allowed, so it re-evaluates the command
      // instead of renaming.
      _notifyPropertyChangedListener.Attach(_exportOptionsViewModel,
        options => _exportOptionsViewModel.ExportErrors, ReevaluateCanExport);
      cancelExportCommand = new OwsUICommand(cmd =>
      {
        _exportWorkflowViewModel.CancelExport();
        Cleanup();
      }, cmd => true);
      // Only chosen items that implement IRasterImageExportItem are exported; others in the chosen
      // list are not passed on. The lists are cleared only after ConfirmExport has finished.
      confirmExportCommand = new OwsUICommand(async cmd =>
      {
        var imageExportItems = _chosenExportItems.OfType<IRasterImageExportItem>().ToList();
        await _exportWorkflowViewModel.ConfirmExport(imageExportItems);
        Cleanup();
      }, cmd => CanExport());

      // Every Refresh of the chosen view raises a Reset CollectionChanged, so each move or rename
      // pass re-evaluates confirm and its tooltip through this handler.
      _chosenExportItemsView.CollectionChanged += ChosenExportItemsView_CollectionChanged;
    }

    private void ReevaluateCanExport()
    {
      ConfirmExportCommand.RaiseCanExecuteChanged();
      RaisePropertyChanged(nameof(ConfirmButtonTooltip));
    }

    private void HandleConfirmExportCommandChanged()
    {
      ConfirmExportCommand.RaiseCanExecuteChanged();
      RaisePropertyChanged(nameof(ConfirmButtonTooltip));
    }

    /// <summary>
    /// Reasons are checked in order: still loading, then nothing chosen, then the options' error
    /// text, which is null when there is no error.
    /// </summary>
    public string ConfirmButtonTooltip =>
      !IsLoadingFinished ? Resources.ThumbnailRenderer_Progress
      : !_chosenExportItems.Any() ? Resources.ExportItemChooser_NoItemsSelected
      : _exportOptionsViewModel.ExportErrors;

    public List<ExportItemViewModel> ChosenExportItems => _chosenExportItems;

    public bool IsLoadingFinished
    {
      get => _isLoadingFinished;
      private set
      {
        _isLoadingFinished = value;
      }
    }

    public ICollectionView AvailableExportItemsView => _availableExportItemsView;

    public ICollectionView ChosenExportItemsView => _chosenExportItemsView;

    public IOwsUICommand AddSelectionToExportCommand => addSelectionToExportCommand;
    public IOwsUICommand RemoveSelectionFromExportCommand => removeSelectionFromExportCommand;

    public IOwsUICommand AddAllAvailableItemsToExportCommand => addAllAvailableItemsToExportCommand;
    public IOwsUICommand RemoveAllSelectedItemsFromExportCommand => removeAllSelectedItemsFromExportCommand;

    public IOwsUICommand CancelExportCommand => cancelExportCommand;
    public IOwsUICommand ConfirmExportCommand => confirmExportCommand;

    public void StartLoading(IEnumerable<ExportableImageViewInfoExt> exportableImageViewInfoExts)
    {
      // Each rendered thumbnail is added and the view is refreshed at once, so items appear one by
      // one while rendering runs.
      ThumbnailRenderer.RenderThumbnails(exportableImageViewInfoExts.ToList(), _progressSequenceFactory,
           (viewInfo, preview, resolution) =>
           {
             _availableExportItems.Add(new ExportItemViewModel(viewInfo, preview));
             _availableExportItemsView.Refresh();
           })
         .ContinueWith(
           task =>
           {
             if (!task.IsFaulted)
             {
               IsLoadingFinished = true;
               AddSelectionToExportCommand.RaiseCanExecuteChanged();
               RemoveSelectionFromExportCommand.RaiseCanExecuteChanged();
               AddAllAvailableItemsToExportCommand.RaiseCanExecuteChanged();
               RemoveAllSelectedItemsFromExportCommand.RaiseCanExecuteChanged();
               HandleConfirmExportCommandChanged();
             }
           },
           TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Shared by cancel and confirm, so after either one both lists are empty and the chooser shows
    /// nothing until loaded again.
    /// </summary>
    private void Cleanup()
    {
      _availableExportItems.Clear();
      _chosenExportItems.Clear();
      AvailableExportItemsView.Refresh();
      ChosenExportItemsView.Refresh();
    }

    private bool CanExport()
    {
      // Requires at least one raster item, not just any chosen item, so a chosen list holding only
      // other item types keeps confirm disabled.
      if (!IsLoadingFinished || !_chosenExportItems.OfType<IRasterImageExportItem>().Any())
      {
        return false;
      }

      // Once loading has finished and raster items exist, each CanExecute query also tells
      // bindings to re-read the tooltip.
      RaisePropertyChanged(nameof(ConfirmButtonTooltip));
      return _exportOptionsViewModel.ExportErrors == null;
    }

    private bool CanMoveSelectedItems(IEnumerable<ExportItemViewModel> source)
    {
      return IsLoadingFinished && source.Any(selectable => selectable.IsSelected);
    }

    private bool CanMoveAllItems(IEnumerable<ExportItemViewModel> source)
    {
      return IsLoadingFinished && source.Any();
    }

    private void MoveSelectedItems(List<ExportItemViewModel> source, List<ExportItemViewModel> destination)
    {
      // Selected items are copied before RemoveAll, because after removal they could no longer be
      // found in the source. Example: source [A*, B, C*] and destination [D] become source [B] and
      // destination [D, A, C].
      var selectedItems = source.Where(selectable => selectable.IsSelected).ToList();
      source.RemoveAll(selectable => selectable.IsSelected);
      destination.AddRange(selectedItems);
      // Selection is cleared on every destination item, including ones already there, while
      // selections left in the source are kept.
      foreach (var selectable in destination)
      {
        selectable.IsSelected = false;
      }

      UpdateFilenamesOfChosenItems();
    }

    private void MoveAllItems(List<ExportItemViewModel> source, List<ExportItemViewModel> destination)
    {
      // The items are copied before the source is cleared; in the reverse order nothing would be
      // moved.
      destination.AddRange(source);
      source.Clear();
      foreach (var selectable in destination)
      {
        selectable.IsSelected = false;
      }

      UpdateFilenamesOfChosenItems();
    }

    private void UpdateFilenamesOfChosenItems()
    {
      // One set is passed to every call in this pass, so each SetFilename call sees the names
      // already given earlier in the pass. Because it starts empty each time, names from earlier
      // passes don't carry over.
      var filenames = new SortedSet<string>();
      foreach (var selectable in ChosenExportItems)
      {
        ExportFilenameCreator.SetFilename(selectable, filenames, _exportOptionsViewModel);
      }

      // The available view is refreshed as well, because the move helpers change both lists before
      // calling this.
      AvailableExportItemsView.Refresh();
      ChosenExportItemsView.Refresh();
    }

    private void ChosenExportItemsView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      HandleConfirmExportCommandChanged();
    }
  }
}
