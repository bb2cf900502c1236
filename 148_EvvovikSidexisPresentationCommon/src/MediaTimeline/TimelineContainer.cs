/*
 * Shows one CoverflowControl for each ICoverflowViewModel in Data and mirrors each one into
 * MirrorContainer. It passes the controls' mouse, click and media-summary events out through its
 * own events. Setting Data requests a rebuild; requests are merged through
 * _markedForPostprocessing, and PostprocessChangedItems runs at once for null or empty data,
 * otherwise at dispatcher idle. Each rebuild picks the current coverflow and starts a background
 * pass that finds items needing preview brushes and builds those brushes on the UI thread.
 * IsRenderingSuspended cancels or restarts that pass, and IsMultiSelect hooks Ctrl+A on the main
 * window to select the newest 64 enabled items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Extensions;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    ///     Container for coverflow control.
    /// </summary>
    public partial class TimelineContainer
        : UiElement3DCollection<CoverflowControl>, System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// The highlighted coverflow; the CurrentCoverflow setter paints the previous one white and
        /// this one in _currentCoverflowColor.
        /// </summary>
        private ICoverflowViewModel _currentCoverflow;
        /// <summary>
        /// True from the moment a refresh is requested until PostprocessChangedItems finishes, so
        /// any request made in between is dropped rather than queued.
        /// </summary>
        private bool _markedForPostprocessing;
        private IEnumerable<ICoverflowViewModel> _data;
        /// <summary>
        /// Starts true, so setting IsRenderingSuspended to false is what first starts a preview
        /// pass through the setter.
        /// </summary>
        private bool _isRenderingSuspended = true;
        /// <summary>
        /// Read from the application resources in the constructor; it keeps its default Color value
        /// if that resource is missing or is not a SolidColorBrush.
        /// </summary>
        private Color _currentCoverflowColor;
        private bool _isMultiSelect;

        /// <summary>
        ///     Used to cancel the process of new image render thread
        /// </summary>
        private CancellationTokenSource _renderPreviewsThreadCts;

        /// <summary>
        ///     Used to cancel an already started preview image creation process
        /// </summary>
        private CancellationToken _processCoverflowPreviewImagesCancellationToken;

        /// <summary>
        /// Mirror effect below coverflow
        /// </summary>
        private TimelineMirrorContainer _mirrorContainer;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        ///     Default constructor
        /// </summary>
        public TimelineContainer()
        {
            // if design time do nothing...
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // In the designer the style color is not read and LatestSelectedItemPosition keeps
                // 0 instead of -1.
                return;
            }

            // The as cast yields null when the key holds another type, so the color is then left
            // unset instead of throwing.
            var styleBrush = Application.Current.Resources["UIControls_ColorBrush_StyleColor13"] as SolidColorBrush;
            if (styleBrush != null)
            {
                _currentCoverflowColor = styleBrush.Color;
            }

            LatestSelectedItemPosition = -1;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Assigning a mirror copies this container's current Visibility onto it, so a mirror
        /// attached late still matches; SetVisibility keeps them in step afterwards.
        /// </summary>
        public TimelineMirrorContainer MirrorContainer
        {
            get { return _mirrorContainer; }
            set
            {
                _mirrorContainer = value;

                if (_mirrorContainer == null)
                {
                    return;
                }

                _mirrorContainer.Visibility = Visibility;
            }
        }

        /// <summary>
        /// Turning this on subscribes to the main window's KeyDown, and turning it off
        /// unsubscribes. The equality guard stops a second subscription that would run the Ctrl+A
        /// handler twice per key press.
        /// </summary>
        public bool IsMultiSelect
        {
            get
            {
                return _isMultiSelect;
            }
            set
            {
                if (_isMultiSelect == value)
                {
                    return;
                }

                _isMultiSelect = value;

                if (!_isMultiSelect)
                {
                    // Removing a handler that was never added leaves the event unchanged, so
                    // switching off a container that was never on is harmless.
                    Application.Current.MainWindow.KeyDown -= KeyDownCheckForSelectAll;
                    return;
                }

                Application.Current.MainWindow.KeyDown += KeyDownCheckForSelectAll;
            }
        }

        /// <summary>
        /// Setting true cancels the running preview pass, and setting false starts a new one.
        /// Setting the value it already has does nothing, so toggling is needed to restart a pass.
        /// </summary>
        public bool IsRenderingSuspended
        {
            get
            {
                return _isRenderingSuspended;
            }
            set
            {
                if (_isRenderingSuspended == value)
                {
                    return;
                }

                _isRenderingSuspended = value;

                ProcessCoverflowPreviewImages(_isRenderingSuspended);
            }
        }

        /// <summary>
        /// Used from a background thread in InitializeImages, so it must be set before any preview
        /// pass runs.
        /// </summary>
        public IImageRepository ImageRepository { get; set; }

        /// <summary>
        /// Both SetCurrentLineColor calls read the field. The call before the assignment therefore
        /// recolors the old coverflow, and the call after it colors the new one.
        /// </summary>
        public ICoverflowViewModel CurrentCoverflow
        {
            get
            {
                return _currentCoverflow;
            }
            set
            {
                if (_currentCoverflow != null)
                {
                    SetCurrentLineColor(Colors.White);
                }

                _currentCoverflow = value;

                if (_currentCoverflow != null)
                {
                    SetCurrentLineColor(_currentCoverflowColor);
                }
            }
        }

        /// <summary>
        /// Every assignment requests a refresh, even if the same reference is assigned again.
        /// </summary>
        public IEnumerable<ICoverflowViewModel> Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RequestVisualItemsRefresh();
            }
        }

        /// <summary>
        /// The mirror only follows visibility changes made through this method, not direct
        /// assignments to Visibility.
        /// </summary>
        public void SetVisibility(Visibility visibility)
        {
            Visibility = visibility;
            if (MirrorContainer == null)
            {
                return;
            }

            MirrorContainer.Visibility = visibility;
        }

        #endregion Public Properties

        #region Public Function

        /// <summary>
        ///     Deselect all items
        /// </summary>
        public void DeselectAllItems()
        {
            // Every presenter's Data must be a non-null ITimelineItemViewModelBase because of the
            // casts. ToList builds the full list of selected items before any IsSelected is
            // changed, and the items are cleared from the oldest date to the newest.
            foreach (var item in Children.SelectMany(cf => cf.Children.OfType<ImagePresenterControl>()
                                                             .Where(coverflowItem => ((ITimelineItemViewModelBase)coverflowItem.Data).IsSelected)
                                                             .Select(v => (ITimelineItemViewModelBase)v.Data))
                                         .OrderBy(i => i.DateTimeToSortBy).ToList())
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Removes the selected item from workstation.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        public void RemoveSelectedItemFromWorkstation(WorkstationItemViewModel selectedItem)
        {
            // Deselection is left to the workstation item itself, so selectedItem must not be
            // null.
            selectedItem.DeselectCoverflowItem();
        }

        /// <summary>
        /// Request an update of all timeline visuals.
        /// </summary>
        public void RequestVisualItemsRefresh()
        {
            // A refresh is already pending or running, and it will read the current Data when it
            // runs.
            if (_markedForPostprocessing)
            {
                return;
            }

            _markedForPostprocessing = true;

            // With nothing to show, the rebuild runs synchronously so old controls disappear
            // immediately.
            if (Data == null)
            {
                PostprocessChangedItems();
                return;
            }

            if (!Data.Any())
            {
                PostprocessChangedItems();
                return;
            }

            // Deferred to ApplicationIdle, so several Data assignments before the UI goes idle
            // produce a single rebuild of the latest Data.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(PostprocessChangedItems));
        }

        /// <summary>
        /// Requests an update of the preview images.
        /// </summary>
        internal void RequestPreviewImagesUpdate()
        {
            // Starts a new pass without changing IsRenderingSuspended.
            ProcessCoverflowPreviewImages(false);
        }

        #endregion Public Function

        #region Private Functions

        /// <summary>
        /// Does nothing while no coverflow is current, for example after Data becomes empty.
        /// </summary>
        private void SetCurrentLineColor(Color color)
        {
            if (_currentCoverflow == null)
            {
                return;
            }

            _currentCoverflow.LineColor = color;
        }

        /// <summary>
        ///     Processes the preview image.
        /// </summary>
        private void ProcessCoverflowPreviewImages(bool stopProcessing)
        {
            // The stop path only cancels the source; the source stays in the field until the next
            // start replaces it.
            if (stopProcessing)
            {
                if (_renderPreviewsThreadCts != null)
                {
                    _renderPreviewsThreadCts.Cancel();
                }

                return;
            }

            // Each start gets a new source, and its token is stored in the field that
            // InitializeImages polls between items.
            _renderPreviewsThreadCts = new CancellationTokenSource();
            _processCoverflowPreviewImagesCancellationToken = _renderPreviewsThreadCts.Token;

            // The items are gathered on a pool thread, and the continuation then loads images on a
            // pool thread. Both share the token, so cancelling before the continuation starts
            // skips it.
            Task.Factory.StartNew(GetTimelineItemsToCreateImageFor, _processCoverflowPreviewImagesCancellationToken)
                        .ContinueWith(r => InitializeImages(r.Result), _processCoverflowPreviewImagesCancellationToken);
        }

        /// <summary>
        ///     Determines the timeline items to create image for.
        /// </summary>
        private IList<ITimelineItemViewModelBase> GetTimelineItemsToCreateImageFor()
        {
            // With no data the pass has nothing to render and returns an empty list.
            if (_data == null)
            {
                return new List<ITimelineItemViewModelBase>();
            }

            //selected items need preview images (selection event might come BEFORE preview image created)
            var selectedItems = _data.SelectMany(cf => cf.Items).Where(i => i.BrushUpdateRequired && i.IsSelected).ToList();

            //visible items need preview images
            var visibleItems = GetVisibleItemsToShow();

            //combine selected and visible items
            return selectedItems.Concat(visibleItems).Distinct().OrderBy(i => i.DateTimeToSortBy).ToList();
        }

        /// <summary>
        /// Gets the visible timeline items to show.
        /// </summary>
        private List<TimelineItemViewModelBase> GetVisibleItemsToShow()
        {
            // Without a current coverflow the window is centred on position 0.
            var currentPosition = 0;

            if (CurrentCoverflow != null)
            {
                currentPosition = CurrentCoverflow.TimelinePosition;
            }

            // Covers coverflows from one position before the current one to three after it. For
            // example, current 5 gives positions 4 to 8, and no current coverflow gives -1 to 3.
            // Only TimelineItemViewModelBase items that still need a brush are taken.
            return _data.Where(d => d.TimelinePosition <= currentPosition + 3 && d.TimelinePosition >= currentPosition - 1).SelectMany(d => d.Items).OfType<TimelineItemViewModelBase>().Where(i => i.BrushUpdateRequired).ToList();
        }

        /// <summary>
        ///     Initializes the coverflow images which are shown in each coverflow's preview image
        /// </summary>
        private void InitializeImages(IEnumerable<ITimelineItemViewModelBase> timelineItems)
        {
            // The input is sorted by ascending DateTimeToSortBy, so Reverse builds brushes for the
            // newest items first.
            foreach (var item in timelineItems.Reverse())
            {
                // Cancellation is checked only between items, so an item whose image load has
                // already begun is still finished.
                if (_processCoverflowPreviewImagesCancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var theItem = item;
                // The image is loaded on the worker thread; the flag tells the repository whether
                // the item is a session item.
                var previewImage = ImageRepository.GetPreviewImage(theItem.PreviewImagePath, theItem is TimelineSessionItemViewModel);

                // Invoke blocks the worker until the UI thread has applied the brushes at idle
                // priority. Clearing BrushUpdateRequired keeps later passes from selecting this
                // item again.
                Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                                                                                 {
                                                                                     theItem.BrushUpdateRequired = false;
                                                                                     theItem.SetBrushes(TimelineBrushGenerator.Generate(theItem, previewImage, false, null));
                                                                                 }));
            }
        }

        /// <summary>
        ///     Post processing of changed items (if data has changed)
        /// </summary>
        private void PostprocessChangedItems()
        {
            // Remove old items
            Children.ToList().ForEach(
                                      cf =>
                                      {
                                          // Handlers are detached before Clear and Dispose, and
                                          // the loop runs over a ToList copy because Children is
                                          // changed inside it.
                                          cf.ItemMouseEnterEvent -= OnMouseEnterEvent;
                                          cf.ItemMouseLeaveEvent -= OnMouseLeaveEvent;
                                          UnregisterEventhandlers(cf);
                                          cf.Clear();
                                          cf.Dispose();
                                          Children.Remove(cf);
                                      });

            // Mirror controls are cleared and removed as well, so the mirror never keeps controls
            // of coverflows that no longer exist.
            if (MirrorContainer != null)
            {
                MirrorContainer.Children.ToList().ForEach(
                                                          cfm =>
                                                          {
                                                              cfm.Clear();
                                                              MirrorContainer.Children.Remove(cfm);
                                                          });
            }

            // With no data there is no current coverflow, and any open media summary is hidden.
            if (Data == null || !Data.Any())
            {
                CurrentCoverflow = null;
                HideMediaSummary();
            }
            else
            {
                // Timing is measured only for the console message below.
                var timer = new Stopwatch();
                timer.Start();

                // Create new items
                foreach (var cfvm in Data.Reverse())
                {
                    var item = new CoverflowControl(cfvm);
                    item.ItemMouseEnterEvent += OnMouseEnterEvent;
                    item.ItemMouseLeaveEvent += OnMouseLeaveEvent;
                    RegisterEventhandlers(item);
                    Children.Add(item);

                    if (MirrorContainer != null)
                    {
                        // Each mirror control is added in the same order as its coverflow, keeping
                        // both collections aligned.
                        MirrorContainer.Children.Add(item.MirrorControl);
                    }
                }

                // Keep the current coverflow if its date still exists, otherwise take the first coverflow
                if (CurrentCoverflow == null || Data.All(cfvm => cfvm.Date != CurrentCoverflow.Date))
                {
                    // Falls back to the coverflow with the lowest TimelinePosition.
                    CurrentCoverflow = Data.MinBy(i => i.TimelinePosition);
                }
                else
                {
                    // The match is made by Date rather than by reference, because the rebuilt Data
                    // may hold new view-model instances for the same day.
                    CurrentCoverflow = Data.First(cfvm => cfvm.Date == CurrentCoverflow.Date);
                }

                timer.Stop();

                Console.WriteLine(@"Timeline visual items are generated in: " + timer.ElapsedMilliseconds);
            }

            // Listeners are told after the new controls and the current coverflow are in place,
            // and then a preview pass starts for the rebuilt items.
            CoverflowCollectionChanged(this, EventArgs.Empty);
            ProcessCoverflowPreviewImages(false);
            // The flag is cleared last, so refresh requests raised synchronously during the
            // rebuild or by CoverflowCollectionChanged handlers are ignored.
            _markedForPostprocessing = false;
        }

        /// <summary>
        /// The event starts with an empty delegate, so the null check only guards against it being
        /// cleared from inside this class.
        /// </summary>
        void OnMouseEnterEvent()
        {
            if (ItemMouseEnterEvent != null)
            {
                ItemMouseEnterEvent();
            }
        }

        void OnMouseLeaveEvent()
        {
            if (ItemMouseLeaveEvent != null)
            {
                ItemMouseLeaveEvent();
            }
        }

        /// <summary>
        /// Forwards the coverflow as sender, not this container.
        /// </summary>
        private void CfImageItemMouseDownEvent(object sender, ImageItemInteractionEventArgs e)
        {
            if (ImageMouseDownEvent != null)
            {
                ImageMouseDownEvent(sender, e);
            }
        }

        /// <summary>
        /// Forwards the click arguments unchanged to ItemClickedEvent subscribers.
        /// </summary>
        void ItemOnItemClickedEvent(ImageItemInteractionEventArgs imageItemInteractionEventArgs)
        {
            if (ItemClickedEvent != null)
            {
                ItemClickedEvent(imageItemInteractionEventArgs);
            }
        }

        /// <summary>
        /// Registers the event handlers.
        /// </summary>
        private void RegisterEventhandlers(CoverflowControl item)
        {
            // Every handler added here must also be removed in UnregisterEventhandlers, or
            // disposed coverflows keep raising into this container.
            item.ImageMouseDownEvent += CfImageItemMouseDownEvent;
            item.ShowMediaSummaryEvent += ShowMediaSummary;
            item.ItemClickedEvent += ItemOnItemClickedEvent;
            item.HideMediaSummaryEvent += HideMediaSummary;
            item.FixMediaSummaryEvent += FixMediaSummary;

            //if there are selected items, fix the media summary for the first selected item
            if (item.SelectedItems.Count <= 0)
            {
                return;
            }

            var presenterControl = item.SelectedItems.First();
            var timelineItem = (ITimelineItemViewModelBase)presenterControl.Data;

            // The first selected presenter's item is fixed as selected (true); the event has an
            // empty default delegate, so it can be raised without a null check.
            FixMediaSummaryEvent(item, new OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>(timelineItem, true));
        }

        /// <summary>
        /// Unregisters the event handlers.
        /// </summary>
        private void UnregisterEventhandlers(CoverflowControl item)
        {
            // Mirrors RegisterEventhandlers handler for handler; PostprocessChangedItems calls it
            // before disposing each coverflow.
            item.ImageMouseDownEvent -= CfImageItemMouseDownEvent;
            item.ShowMediaSummaryEvent -= ShowMediaSummary;
            item.ItemClickedEvent -= ItemOnItemClickedEvent;
            item.HideMediaSummaryEvent -= HideMediaSummary;
            item.FixMediaSummaryEvent -= FixMediaSummary;
        }

        /// <summary>
        /// Hides the media summary.
        /// </summary>
        private void HideMediaSummary()
        {
            // This event has no empty default delegate, unlike the others, so the null check is
            // required.
            if (HideMediaSummaryEvent == null)
            {
                return;
            }

            HideMediaSummaryEvent();
        }

        /// <summary>
        /// Shows the media summary.
        /// </summary>
        private void ShowMediaSummary(object sender, ImageItemHoverEventArgs e)
        {
            // Forwards the hover arguments unchanged to ShowMediaSummaryEvent subscribers.
            if (ShowMediaSummaryEvent == null)
            {
                return;
            }

            ShowMediaSummaryEvent(sender, e);
        }

        /// <summary>
        /// Fixes the media summary.
        /// </summary>
        private void FixMediaSummary(object sender, OwsItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            FixMediaSummaryEvent(sender, e);
        }

        /// <summary>
        ///     Checks if CTRL+A has been pressed. This means the latest timelineitems should be selected
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void KeyDownCheckForSelectAll(object sender, KeyEventArgs e)
        {
            // The handler listens on the main window, so it sees all key presses and must ignore
            // them while this container is hidden.
            if (!IsVisible)
            {
                return;
            }

            // Ctrl must be held; other modifiers held together with it do not prevent the
            // selection.
            if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
            {
                return;
            }

            if (e.Key != Key.A)
            {
                return;
            }

            // Only enabled presenters with data take part, sorted from oldest to newest.
            var items = Children.SelectMany(cf => cf.Children.OfType<ImagePresenterControl>()
                                                    .Where(coverflowItem => coverflowItem.Data != null && coverflowItem.Data.IsEnabled)
                                                    .Select(v => (ITimelineItemViewModelBase)v.Data))
                                .OrderBy(d => d.DateTimeToSortBy).ToList();

            //select the last 64 (most-right) items
            foreach (var itemVm in items.Skip(Math.Max(0, items.Count - 64)))
            {
                // With 100 items, Skip(36) selects the newest 64; with 10 items, Math.Max gives 0
                // and all 10 are selected.
                itemVm.IsSelected = true;
            }

            //deselect all other items to avoid selecting everything
            foreach (var item in items.Take(Math.Max(0, items.Count - 64)))
            {
                // With 100 items, Take(36) deselects the 36 oldest; with 64 or fewer items,
                // Take(0) deselects nothing.
                item.IsSelected = false;
            }

            // enable renderer if it is suspended, otherwise update the preview images
            if (IsRenderingSuspended)
            {
                // The setter already starts a preview pass, so returning here avoids starting a
                // second one.
                IsRenderingSuspended = false;
                return;
            }

            ProcessCoverflowPreviewImages(false);
        }

        #endregion Private Functions

        #region Events

        /// <summary>
        /// Events that start with an empty delegate can be raised without a null check, even after
        /// every subscriber is removed.
        /// </summary>
        public event Action ItemMouseEnterEvent = delegate { };

        public event Action ItemMouseLeaveEvent = delegate { };

        public event Action<ImageItemInteractionEventArgs> ItemClickedEvent = delegate { };

        public event EventHandler<ImageItemInteractionEventArgs> ImageMouseDownEvent = delegate { };

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Raised after every rebuild, including ones that leave the timeline empty.
        /// </summary>
        public event EventHandler CoverflowCollectionChanged = delegate { };

        public event EventHandler<ImageItemHoverEventArgs> ShowMediaSummaryEvent = delegate { };

        public event EventHandler<OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>> FixMediaSummaryEvent = delegate { };

        /// <summary>
        /// Has no default delegate, so it is null until someone subscribes.
        /// </summary>
        public event Action HideMediaSummaryEvent;

        #endregion Events

        public int LatestSelectedItemPosition { get; set; }
    }
}
