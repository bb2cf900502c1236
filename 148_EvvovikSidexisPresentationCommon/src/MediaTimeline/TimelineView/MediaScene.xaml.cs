/*
 * Code-behind for a media scene control that mirrors the timeline's selected items into a list of
 * workstation item view models, tells the timeline view model which view is current, rebuilds
 * coverflow preview brushes on a background task, and starts drag-and-drop of media items. A
 * change of the TimelineViewModel property sets the current view and then synchronizes the
 * workstation items. A DataContext change moves event subscriptions from the old
 * TimelineMediaViewModel to the new one and restarts preview processing. Each new preview pass
 * cancels the token of the pass before it. A drag runs as mouse down (record items and start
 * point), then mouse move past the system drag distance (capture the mouse and start the drag
 * once), with mouse up clearing the pending state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Cursors;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView
{
    public partial class MediaScene
    {
        public MediaScene()
        {
            InitializeComponent();

            // The synchronizer wraps each source item in a WorkstationItemViewModel; its second
            // callback receives the source item and the exception for a failed wrap.
            _sync = new ObservableCollectionSynchronizer<ITimelineItemViewModelBase, WorkstationItemViewModel>(
                model => new WorkstationItemViewModel(model),
                (model, exception) =>
                {
                });

            // This is the synchronizer's own collection, so WorkstationItems shows whatever
            // Synchronize produces without further copying.
            _workstationItems = _sync.ObservableCollection;

            DataContextChanged += HandleDataContextChanged;

            // TimelineViewModel still holds its null default here, so SetCurrentViewModelView
            // returns at once and the mode is only stored; it is applied when the property is
            // later set.
            ViewMode = TimelineScene.TimelineViewMode.MEDIA_VIEW;
        }

        #region Fields

        /// <summary>
        /// This is the Cancellation Token Source, which is used to cancel the processing of the coverflow preview images.
        /// </summary>
        private CancellationTokenSource _renderPreviewsThreadCts;
        /// <summary>
        /// Refreshed from the newest CancellationTokenSource on every pass; a pass uses a local
        /// copy so that a later pass replacing this field cannot change the token the running task
        /// checks.
        /// </summary>
        private CancellationToken _processCoverflowPreviewImagesCancellationToken;
        private TimelineScene.TimelineViewMode _viewMode;

        #endregion

        #region Dependency properties

        public IEnumerable<WorkstationItemViewModel> WorkstationItems => _workstationItems;

        private readonly ObservableCollection<WorkstationItemViewModel> _workstationItems;

        private readonly ObservableCollectionSynchronizer<ITimelineItemViewModelBase, WorkstationItemViewModel> _sync;

        public void SelectItems()
        {
            PART_MediaSceneListBox.SelectAll();
        }

        /// <summary>
        /// Does nothing until both TimelineViewModel and its TimelineMediaViewModel exist. Called
        /// on a property change, on a change to the SelectedItems collection and on a list box
        /// selection change.
        /// </summary>
        private void SynchronizeWorkstationItems()
        {
            if (TimelineViewModel == null)
                return;

            if (TimelineViewModel.TimelineMediaViewModel == null)
                return;

            _sync.Synchronize(TimelineViewModel.TimelineMediaViewModel.SelectedItems);
        }

        public TimelineViewModel TimelineViewModel
        {
            get { return (TimelineViewModel)GetValue(TimelineViewModelProperty); }
            set { SetValue(TimelineViewModelProperty, value); }
        }

        /// <summary>
        /// Registered with a null default; HandleTimeLineViewModelChanged runs on every change,
        /// including a change to null, where both of its calls return early.
        /// </summary>
        public static readonly DependencyProperty TimelineViewModelProperty =
            DependencyProperty.Register("TimelineViewModel", typeof(TimelineViewModel), typeof(MediaScene),
                                        new PropertyMetadata(null, HandleTimeLineViewModelChanged));

        /// <summary>
        /// A plain CLR property rather than a dependency property; assigning the current value does
        /// nothing, and any other value is applied to the view model at once.
        /// </summary>
        public TimelineScene.TimelineViewMode ViewMode {
            get => _viewMode;
            set
            {
                if (_viewMode.Equals(value))
                    return;

                _viewMode = value;
                SetCurrentViewModelView();
            }
        }

        private static void HandleTimeLineViewModelChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var mediaScene = d as MediaScene;
            if (mediaScene == null)
                return;

            // The current view is set first, so the synchronization that follows reads the media
            // view model after the switch.
            mediaScene.SetCurrentViewModelView();
            mediaScene.SynchronizeWorkstationItems();
        }

        /// <summary>
        /// Only MEDIA_VIEW installs this control's select-all handler on the view model.
        /// SESSION_VIEW leaves SelectAllAction as it was, and any other mode changes nothing.
        /// </summary>
        private void SetCurrentViewModelView()
        {
            if (TimelineViewModel == null)
                return;

            switch (ViewMode)
            {
                case TimelineScene.TimelineViewMode.MEDIA_VIEW:
                    TimelineViewModel.SetMediaViewAsCurrent();
                    TimelineViewModel.SelectAllAction = HandleSelectAll;
                    break;

                case TimelineScene.TimelineViewMode.SESSION_VIEW:
                    TimelineViewModel.SetSessionViewAsCurrent();
                    break;
            }
        }


        #endregion

        private void HandleSelectAll()
        {
            PART_MediaSceneListBox.SelectAll();
        }


        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers are taken off the old view model so that it no longer drives this control
            // once it is replaced.
            var oldViewModel = e.OldValue as TimelineMediaViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.SelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
                oldViewModel.BrushesUpdated -= HandleBrushesUpdated;
                oldViewModel.CoverflowStructureChanged -= HandleCoverFlowStructureChanged;
            }
            var viewModel = DataContext as TimelineMediaViewModel;
            if (viewModel != null)
            {
                // Removing before adding keeps the structure handler from being attached twice
                // when the same view model comes back.
                viewModel.CoverflowStructureChanged -= HandleCoverFlowStructureChanged;
                viewModel.CoverflowStructureChanged += HandleCoverFlowStructureChanged;
                viewModel.BrushesUpdated += HandleBrushesUpdated;
                viewModel.SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;

            }

            // Runs for every DataContext change. With a view model of the checked type this
            // cancels the running pass and starts a new one; with any other context it has no
            // effect.
            HandleCoverFlowStructureChanged();
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SynchronizeWorkstationItems();
        }

        private void HandleBrushesUpdated(object sender, EventArgs e)
        {
            HandleCoverFlowStructureChanged();
        }

        private void HandleCoverFlowStructureChanged()
        {
            if (DataContext is TimelineViewModelBase)
            {
                ProcessCoverflowPreviewImages(false);
            }
        }

        /// <summary>
        /// Passing true only cancels the current pass. Passing false cancels it, creates a new
        /// token source and starts a fresh pass over all coverflow items.
        /// </summary>
        private void ProcessCoverflowPreviewImages(bool stopProcessing)
        {
            if (_renderPreviewsThreadCts != null)
                _renderPreviewsThreadCts.Cancel();

            if (stopProcessing)
                return;

            _renderPreviewsThreadCts = new CancellationTokenSource();
            // Each pass hands its own token to InitializeImages, which checks it between items.
            _processCoverflowPreviewImagesCancellationToken = _renderPreviewsThreadCts.Token;
            var passCancellationToken = _processCoverflowPreviewImagesCancellationToken;

            var vm = DataContext as TimelineViewModelBase;
            if (vm == null)
                return;

            // The items of all coverflows are flattened into a list on the UI thread, so the
            // background task works on a fixed snapshot. For example, two coverflows with 3 and 2
            // items give a list of 5.
            List<ITimelineItemViewModelBase> coverflows = vm.Coverflows.SelectMany(x => x.Items).ToList();

            // The token passed to StartNew keeps the task from starting if cancellation comes
            // first; the continuation refreshes every item in the returned list.
            Task.Factory

                .StartNew(() => InitializeImages(coverflows, vm.ImageRepository, passCancellationToken), passCancellationToken)
                .ContinueWith(x => RefreshUI(x.Result));
        }

        /// <summary>
        /// Dispatcher.Invoke marshals the refresh to the UI thread at ApplicationIdle priority and
        /// blocks the calling thread until it finishes.
        /// </summary>
        private void RefreshUI(List<ITimelineItemViewModelBase> result)
        {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action<List<ITimelineItemViewModelBase>>(items =>
            {
                foreach (var item in items)
                    item.RefreshUI();
            }), result);
        }

        /// <summary>
        /// Runs on the background task. Only items flagged BrushUpdateRequired are loaded.
        /// Cancellation is checked before each such item, and the whole input list is returned
        /// either way.
        /// </summary>
        private List<ITimelineItemViewModelBase> InitializeImages(List<ITimelineItemViewModelBase> timelineItems, IImageRepository imageRepository, CancellationToken cancellationToken)
        {
            foreach (var item in timelineItems)
            {
                if (item.BrushUpdateRequired)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    // The preview image is read on the worker thread, so the UI thread only builds
                    // and assigns the brush.
                    var previewImage = imageRepository.GetPreviewImage(item.PreviewImagePath, false);

                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action<ITimelineItemViewModelBase>(timelineItem =>
                    {
                        // The flag is cleared on the UI thread, so a later pass skips this item.
                        // Because Invoke is synchronous, items are finished one at a time.
                        timelineItem.BrushUpdateRequired = false;

                        Brush brush = TimelineBrushGenerator.Generate(timelineItem, previewImage, false, "Sidexis_MediaScenePreviewTemplate");

                        timelineItem.SetBrushes(brush);
                        timelineItem.RefreshUI();

                    }), item);
                }
            }

            return timelineItems;
        }

        #region mouse interactions

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SynchronizeWorkstationItems();
        }


        /// <summary>
        /// Called from OnMouseMove once per press. An empty drag list ends the drag at once.
        /// </summary>
        private void InitializeDragDrop()
        {
            var sw = new Stopwatch();
            sw.Start();
            System.Console.WriteLine("InitializeDragDrop");

            if (_imageDataToDrag.Count == 0)
            {
                _isDragging = false;
                return;
            }

            // The drag cursor is built from the first item's borderless brush, at 150 by 150, and
            // carries the number of dragged items.
            _cursorWithDragImage = CustomCursorPreparer.GetCustomCursor(_imageDataToDrag.First().BrushWithoutBorder, new Size(150, 150), _imageDataToDrag.Count, 150);

            sw.Stop();
            Console.WriteLine("CustomCursorPreparer: " + sw.ElapsedMilliseconds);

            GiveFeedback += GiveFeedbackWhenDragging;

            if (!_isLocalDrop)
            {
                // Only TimelineMediaItemViewModel entries go into the payload, converted to media
                // summaries under the "ImageData" format.
                var typeList = _imageDataToDrag.Where(item => item is TimelineMediaItemViewModel).Select(item => ((TimelineMediaItemViewModel)item).ToMediaSummary()).ToList();

                var dobj = new DataObject("ImageData", typeList);

                // DoDragDrop blocks until the drop completes or is cancelled, and it offers only
                // the Move effect.
                DragDropEffects eff = DragDrop.DoDragDrop(this, dobj, DragDropEffects.Move);

                if (eff == DragDropEffects.Move)
                {
                    // After a move, every dragged item is deselected.
                    if (_imageDataToDrag.Count > 0)
                    {
                        foreach (var droppedItem in _imageDataToDrag)
                        {
                            droppedItem.IsSelected = false;
                        }
                    }

                }
                else if (eff == DragDropEffects.Copy)
                {
                    if(_imageDataToDrag.Count == 1)
                        _imageDataToDrag.First().IsSelected = true;       //otherwise the preview brushes vanish because onmouseUp the last dragitems gets deselected

                    _isLocalDrop = false;
                }
                GiveFeedback -= GiveFeedbackWhenDragging;
                _isDragging = false;
                _imageDataToDrag.Clear();
            }


            // Capture is released and drag state is reset on every path through this method.
            ReleaseMouseCapture();

            Mouse.Capture(null);
            _imageDataToDrag.Clear();
            _isDragging = false;
            Console.WriteLine("Mouse.Capture(null)     _imageDataToDrag.Clear()      _isDragging = false");

        }


        private bool _isDragging = false;

        private bool _givesCustomFeedback = false;
        private Cursor _cursorWithDragImage;

        private Point _mousePositionWhenClickedOnImage;
        private readonly List<ITimelineItemViewModelBase> _imageDataToDrag = new List<ITimelineItemViewModelBase>();

        private bool _isLocalDrop = false;

        /// <summary>
        /// The Copy bit in the current effects decides between the drag-image cursor and the No
        /// cursor. The cursor changes only when that state flips, and the arrow is set on every
        /// call while no custom feedback is shown.
        /// </summary>
        private void GiveFeedbackWhenDragging(object sender, GiveFeedbackEventArgs e)
        {
            bool nowGivesCustomFeedback = (e.Effects & DragDropEffects.Copy) != 0;


            if (_givesCustomFeedback != nowGivesCustomFeedback)
            {
                if (nowGivesCustomFeedback)
                {
                    Mouse.SetCursor(_cursorWithDragImage);
                }
                else
                {
                    Mouse.SetCursor(Cursors.No);
                }

                Console.WriteLine(e.Effects.ToString() + " " + e.UseDefaultCursors.ToString());
                _givesCustomFeedback = nowGivesCustomFeedback;
            }

            if (!_givesCustomFeedback)
            { 
                Mouse.SetCursor(Cursors.Arrow);
            }

            // The event is marked handled so it stops routing after this handler.
            e.Handled = true;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Pending drag items are cleared on release, so a later move without a fresh press
            // cannot start a drag.
            base.OnPreviewMouseLeftButtonUp(e);

            _imageDataToDrag.Clear();
            _isDragging = false;
        }

        private void TimelineSceneFinishDragInteraction()
        {
            // Capture is released only when this control holds it, so capture held by another
            // element is left alone.
            if (Equals(Mouse.Captured, this))
            {
                Mouse.Capture(null);
                Console.WriteLine("Mouse.Capture(null)     _imageDataToDrag.Clear()      _isDragging = false");
            }

            _isDragging = false;
            _imageDataToDrag.Clear();
        }




        //If you want to create a reelable drag & drop functionality, you want to create a MouseCapture.
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            //afaik this will always bo the media"list"ViewItem. It's also the data we're binding to
            if (e.OriginalSource == null)
                return;

            // Right clicks are marked handled and go no further, so no drag data is collected for
            // them.
            if (e.ChangedButton == MouseButton.Right)
            {
                e.Handled = true;
                return;
            }

            var itemOnWhichUserClicked = e.OriginalSource as FrameworkElement;

            if (itemOnWhichUserClicked == null)
                return;

            var viewmodelOfItemOnWhichUserClicked = itemOnWhichUserClicked.DataContext as TimelineMediaItemViewModel;

            if (viewmodelOfItemOnWhichUserClicked == null)
                return;

            _imageDataToDrag.Clear();

            // Clicking a selected item drags the whole selection, and clicking an unselected one
            // drags only that item. For example, with three items selected, pressing one of them
            // queues three, while pressing an unselected item queues one.
            if (viewmodelOfItemOnWhichUserClicked.IsSelected)
            {
                _imageDataToDrag.AddRange(TimelineViewModel.TimelineMediaViewModel.SelectedItems);
            }
            else
            {
                _imageDataToDrag.Add(viewmodelOfItemOnWhichUserClicked);
            }

            e.Handled = true;

            // The press position, relative to this control, is the origin for the drag-distance
            // test. _isDragging is reset so the next move can start a new drag.
            _mousePositionWhenClickedOnImage = e.GetPosition(this);
            _isDragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Moves are ignored unless the left button is down and a press has queued items.
            if (e.LeftButton != MouseButtonState.Pressed
                || (_imageDataToDrag == null)
                || _imageDataToDrag.Count <= 0)
                return;

            var currentMousePosition = e.GetPosition(this);

            var dragDelta = _mousePositionWhenClickedOnImage - currentMousePosition;

            var dragZoneHeight = SystemParameters.MinimumVerticalDragDistance;
            var dragZoneWidth = SystemParameters.MinimumHorizontalDragDistance;

            // The absolute movement is tested against a rectangle sized by the system minimum drag
            // distances. If both are 4, a delta of (-3, 2) becomes (3, 2), which lies inside, so
            // no drag starts. A delta of (5, 1) lies outside, so the drag starts. Rect.Contains
            // includes the edges, so (4, 0) still counts as inside.
            var dragZone = new Rect(0, 0, dragZoneWidth, dragZoneHeight);

            if (!dragZone.Contains(new Point(Math.Abs(dragDelta.X), Math.Abs(dragDelta.Y))))
            {
                if (!IsMouseCaptured)
                {
                    Console.WriteLine("Mouse.Capture(this, CaptureMode.Element);");
                    // Capturing keeps mouse events arriving while the pointer leaves the control
                    // during the drag.
                    CaptureMouse();
                }

                // The _isDragging guard starts the drag only once per press, even though many move
                // events pass the threshold.
                if (!_isDragging)
                {
                    _isDragging = true;

                    InitializeDragDrop();
                }
            }
        }


        #endregion

    }
}
