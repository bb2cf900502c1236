/*
 * Holds two lists of ISelectable items, the available ones and the chosen ones, and gives each a
 * sorted ICollectionView for binding. StartLoading uses a ThumbnailRenderer to fill the available
 * list one rendered item at a time. When rendering finishes, it sets IsLoadingFinished, re-queries
 * the four move commands and raises LoadingFinished. The commands move either the selected items
 * or all items between the two lists. After every move, and whenever Anonymize or ExportFormat
 * changes, each chosen item gets a new file name that is unique within the chosen list. CanExport
 * asks the workflow manager whether the chosen raster images could be exported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Weak;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Export.Util
{
    /// <summary>
    /// A view model to choose export elements.
    /// </summary>
    public class ExportItemChooserViewModel
    {
        /// <summary>
        /// Plain list, so it sends no change notifications; every change must be followed by a
        /// Refresh of AvailableExportItemsView.
        /// </summary>
        private readonly List<ISelectable> _availableExportItems;
        private readonly IExportOptions _exportOptions;

        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Stores the LoadingFinished subscribers, which are invoked once the thumbnail rendering
        /// completes.
        /// </summary>
        private OwsWeakMulticastDelegate _loadingFinishedHandlers;
        public event Action LoadingFinished
        {
            add => _loadingFinishedHandlers = OwsWeakMulticastDelegate.CombineUnique(_loadingFinishedHandlers, value);
            remove => _loadingFinishedHandlers = OwsWeakMulticastDelegate.Remove(_loadingFinishedHandlers, value);
        }

        public ExportItemChooserViewModel(IExportOptions exportOptions,
            Func<IProgressSequence> progressSequenceFactory,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            IExportableImageViewProvider exportableImageViewProvider,
            IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _progressSequenceFactory = progressSequenceFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _exportOptions = exportOptions;
            _availableExportItems = new List<ISelectable>();
            // The default view wraps the plain List and does not see Add, Remove or Clear by
            // itself, which is why the code calls Refresh explicitly.
            AvailableExportItemsView = CollectionViewSource.GetDefaultView(_availableExportItems);
            AvailableExportItemsView.SortDescriptions.Add(new SortDescription("DisplayName",
                ListSortDirection.Ascending));
            AvailableExportItemsView.SortDescriptions.Add(new SortDescription("DisplayName",
                ListSortDirection.Ascending));

            ChosenExportItems = new List<ISelectable>();
            ChosenExportItemsView = CollectionViewSource.GetDefaultView(ChosenExportItems);
            ChosenExportItemsView.SortDescriptions.Add(new SortDescription("FileName", ListSortDirection.Ascending));
            // While this is false, every command's CanExecute and CanExport return false.
            IsLoadingFinished = false;

            // The add and remove commands mirror each other: the same helpers run with the source
            // and destination lists swapped.
            AddSelectionToExportCommand = new OwsUICommand(cmd => MoveSelectedItems(_availableExportItems, ChosenExportItems),
                cmd => CanMoveSelectedItems(_availableExportItems));
            RemoveSelectionFromExportCommand = new OwsUICommand(cmd => MoveSelectedItems(ChosenExportItems, _availableExportItems),
                cmd => CanMoveSelectedItems(ChosenExportItems));

            AddAllAvailableItemsToExportCommand = new OwsUICommand(cmd => MoveAllItems(_availableExportItems, ChosenExportItems),
                cmd => CanMoveAllItems(_availableExportItems));
            RemoveAllSelectedItemsFromExportCommand = new OwsUICommand(cmd => MoveAllItems(ChosenExportItems, _availableExportItems),
                cmd => CanMoveAllItems(ChosenExportItems));

            // Both options feed into the export file name, so a change to either one renames every
            // chosen item.
            _notifyPropertyChangedListener.Attach<IExportOptions, bool>(_exportOptions, options => options.Anonymize,
                UpdateFilenamesOfChoosenItems);
            _notifyPropertyChangedListener.Attach<IExportOptions, CodecFileFormat>(_exportOptions,
                    options => options.ExportFormat,
                    UpdateFilenamesOfChoosenItems);
        }

        /// <summary>
        /// View on the elements that can be choosen to export.
        /// </summary>
        public ICollectionView AvailableExportItemsView { get; private set; }

        /// <summary>
        /// Contains the elements to be exported.
        /// </summary>
        public List<ISelectable> ChosenExportItems { get; private set; }

        /// <summary>
        /// Returns when the ExportableImageViewInfo are completely loaded.
        /// </summary>
        public bool IsLoadingFinished { get; private set; }

        /// <summary>
        /// View over the items that will be exported.
        /// </summary>
        public ICollectionView ChosenExportItemsView { get; private set; }

        public IOwsUICommand AddSelectionToExportCommand { get; private set; }
        public IOwsUICommand RemoveSelectionFromExportCommand { get; private set; }
        public IOwsUICommand AddAllAvailableItemsToExportCommand { get; private set; }
        public IOwsUICommand RemoveAllSelectedItemsFromExportCommand { get; private set; }


        /// <summary>
        /// Starts the async loading of the export items.
        /// </summary>
        public void StartLoading()
        {
            // The renderer calls the per-frame callback through the application dispatcher, so the
            // list is changed and refreshed on the UI thread. The finished callback runs in a task
            // continuation, which is why it goes through Dispatch to re-query the commands.
            new ThumbnailRenderer(_progressSequenceFactory, (viewInfo, preview, resolution) =>
                {
                    _availableExportItems.Add(new ExportItemViewModel(viewInfo, preview, _exportOptions, _notifyPropertyChangedListener));
                    AvailableExportItemsView.Refresh();
                }, () =>
                {
                    IsLoadingFinished = true;
                    Dispatch(() =>
                    {
                        AddSelectionToExportCommand.RaiseCanExecuteChanged();
                        RemoveSelectionFromExportCommand.RaiseCanExecuteChanged();
                        AddAllAvailableItemsToExportCommand.RaiseCanExecuteChanged();
                        RemoveAllSelectedItemsFromExportCommand.RaiseCanExecuteChanged();
                    });
                    // Subscribers are invoked on whatever thread runs the finished callback, not
                    // on the dispatcher.
                    _loadingFinishedHandlers?.InvokeSafe();
                })
                .RenderThumbnails(_exportableImageViewProvider);
        }

        public void Cleanup()
        {
            _availableExportItems.Clear();
            ChosenExportItems.Clear();
            AvailableExportItemsView.Refresh();
            ChosenExportItemsView.Refresh();
        }

        public bool CanExport()
        {
            if (!IsLoadingFinished)
                return false;

            // Only chosen items that implement IRasterImageExportItem count; if there are none,
            // export is refused without asking the workflow manager.
            var images = ChosenExportItems.OfType<IRasterImageExportItem>().ToList();
            if (!images.Any())
                return false;

            // This payload exists only for the capability check, so the empty string and the false
            // flag are fixed values.
            var workflowPayload = new RasterImageExportPayload(images, _exportOptions.Anonymize, string.Empty,
                _exportOptions.ExportFormat, false);

            return _workflowManager.CanPerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(
                workflowPayload);
        }

        /// <summary>
        /// Used as CanExecute, so it returns false before loading finishes even if items are
        /// already selected.
        /// </summary>
        private bool CanMoveSelectedItems(IEnumerable<ISelectable> source)
        {
            return IsLoadingFinished && source.Any(selectable => selectable.IsSelected);
        }

        private bool CanMoveAllItems(IEnumerable<ISelectable> source)
        {
            return IsLoadingFinished && source.Any();
        }

        private void MoveSelectedItems(List<ISelectable> source, List<ISelectable> destination)
        {
            // The selected items are copied to a list first, because RemoveAll with the same
            // predicate would otherwise remove them before they are added to the destination.
            // Afterwards the selection is cleared in both lists.
            var selectablesToMove = source.Where(selectable => selectable.IsSelected).ToList();
            source.RemoveAll(selectable => selectable.IsSelected);
            destination.AddRange(selectablesToMove);

            foreach (var selectable in source)
            {
                selectable.IsSelected = false;
            }

            foreach (var selectable in destination)
            {
                selectable.IsSelected = false;
            }

            UpdateFilenamesOfChoosenItems();
        }

        private void MoveAllItems(List<ISelectable> source, List<ISelectable> destination)
        {
            // Adds to the destination before clearing the source; the source is empty after that,
            // so only the destination needs its selection cleared.
            destination.AddRange(source);
            source.Clear();

            foreach (var selectable in destination)
            {
                selectable.IsSelected = false;
            }

            UpdateFilenamesOfChoosenItems();
        }

        /// <summary>
        /// Requires every item in ChosenExportItems to be an ExportItemViewModel, otherwise Cast
        /// throws. The first pass clears every name so that old names do not block new ones. The
        /// second pass gives names in list order, raising the postfix until no chosen item holds
        /// the name. For example, if two items produce the same name at postfix 0, the first keeps
        /// postfix 0 and the second tries again with postfix 1.
        /// </summary>
        private void UpdateFilenamesOfChoosenItems()
        {
            ChosenExportItems.Cast<ExportItemViewModel>().ForEach(exportItemViewModel =>
                {
                    exportItemViewModel.FileName = string.Empty;
                });

            foreach (var item in ChosenExportItems.Cast<ExportItemViewModel>())
            {
                // The postfix starts from 0 again for each item, so the first item with a given
                // base name always gets postfix 0.
                var postfix = 0;
                string filename;
                while (true)
                {
                    filename = ExportFilenameCreator.CreateExportFilename(item.ExportableImageViewInfo,
                        _exportOptions.ExportFormat.SupportedFormatExtension, _exportOptions.Anonymize, postfix);

                    if (ChosenExportItems.Cast<ExportItemViewModel>().All(itemViewModel => itemViewModel.FileName != filename))
                    {
                        break;
                    }

                    postfix++;
                }

                item.FileName = filename;
            }

            // Both views are refreshed because a move changes both lists and the sort uses
            // FileName.
            AvailableExportItemsView.Refresh();
            ChosenExportItemsView.Refresh();
        }

        /// <summary>
        /// Runs the action at once when already on the dispatcher thread; otherwise Invoke blocks
        /// until the dispatcher has run it.
        /// </summary>
        private static void Dispatch(Action action)
        {
            var dispatcher = DispatcherProvider.GetDispatcher();
            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            dispatcher.Invoke(action);
        }
    }
}
