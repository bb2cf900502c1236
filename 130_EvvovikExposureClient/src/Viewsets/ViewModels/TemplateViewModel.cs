/*
 * Keeps an editable template layout: a fixed-size canvas of items with a name, a description, grid
 * and crosshair toggles, dragging of items and a reorder submode. Each add, remove or clear on
 * ViewsetItems marks the template modified and is copied into the base Items list. A drag runs
 * StartMove, then Move, then StopMove, which share _movingViewsetItem and _startPosition; Move
 * keeps the item inside TotalSize, and StopMove snaps it to the grid and calls RearrangeZIndices.
 * Switching Submode to Order clears the selection, and each later selection then takes the next
 * order position through PerformSelectionChanged until the submode switches back to Normal.
 */
namespace Evvovik.Exposure.Client.Viewsets.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using Exposure.Client;
    using Exposure.Client.Viewsets.Enums;
    using Exposure.Common.Viewsets;
    using Exposure.Common.Viewsets.Interfaces;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

    /// <summary>
    /// The explicit IInstanceViewModel and IRenderingViewModel members hand out the same
    /// ViewsetItems collection as read-only lists.
    /// </summary>
    internal sealed class TemplateViewModel : InstanceViewModel, ITemplateViewModel {
        private string _name;
        private string _description;
        #region Fields

        private bool _showQuadrants;
        private bool _showGrid;
        private bool _enableCrosshairs;
        private bool _snapping;
        private Point _crosshairsIntersection;
        /// <summary>
        /// Counts the order positions handed out in the current Order session; it is reset to 0
        /// each time Order mode is entered.
        /// </summary>
        private int _orderPositionCounter;
        /// <summary>
        /// Mouse position relative to the dragged ListBoxItem at drag start; Move subtracts it from
        /// the current position to get the drag delta.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// Non-null only between StartMove and StopMove; Move and StopMove ignore events for any
        /// other item.
        /// </summary>
        private IRenderingItemViewModel _movingViewsetItem;
        /// <summary>
        /// Selection saved on entering Order mode, restored on returning to Normal if nothing is
        /// selected then.
        /// </summary>
        private ITemplateItemViewModel _lastSelectedBeforeReorder;

        #endregion

        #region Construction and Destruction

        public TemplateViewModel(string associatedMediaDescriptorName, Size totalSize, IReadOnlyCollection<ITemplateItemViewModel> viewsetItems, ImageSource icon, string name, string description, bool isSystemTemplate)
            : base(associatedMediaDescriptorName, totalSize, viewsetItems, icon) {
            // Subscribing only after the initial AddRange means the constructor's items do not
            // reach HandleItemsCollectionChanged, so building the template does not set
            // IsModified.
            ViewsetItems = new ObservableCollection<ITemplateItemViewModel>();

            if (viewsetItems != null) {
                ViewsetItems.AddRange(viewsetItems);
            }

            // The constructor only maps null or whitespace to empty; unlike the Name setter, it
            // neither trims nor strips control characters.
            _name = string.IsNullOrWhiteSpace(name) ? string.Empty : name;
            _description = string.IsNullOrWhiteSpace(description) ? string.Empty : description;

            IsSystemTemplate = isSystemTemplate;
            // Set before HandlePropertyChanged is attached, so this assignment does not update the
            // items' odontogram flag.
            Submode = Submode.Normal;

            _orderPositionCounter = 0;
            ViewsetItems.CollectionChanged += HandleItemsCollectionChanged;
            PropertyChanged += HandlePropertyChanged;
        }

        #endregion

        #region ITemplateViewModel Members

        public string AssociatedMediaDescriptorName {
            get { return base.AssociatedMediaDescriptorName; }
            set {
                base.AssociatedMediaDescriptorName = value;
            }
        }

        public new DateTime CreationTimeStamp {
            get { return base.CreationTimeStamp; }
            set { base.CreationTimeStamp = value; }
        }

        public new DateTime LastUsageTimeStamp {
            get { return base.LastUsageTimeStamp; }
            set { base.LastUsageTimeStamp = value; }
        }

        public string Name {
            get { return _name; }
            set {
                //prevent same name
                if (string.Equals(value, _name)) return;

                //validate and set name
                _name = EnsureValidStringInput(value);
                RaisePropertyChanged(() => Name);

                //mark as modified
                IsModified = true;
            }
        }

        public string Description {
            get { return _description; }
            set {
                //prevent same description
                if (string.Equals(value, _description)) return;

                //validate and set description
                _description = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
                RaisePropertyChanged(() => Description);

                //mark as modified
                IsModified = true;
            }
        }

        public bool IsSystemTemplate { get; private set; }

        public ObservableCollection<ITemplateItemViewModel> ViewsetItems { get; private set; }
        
        public new ImageSource Icon {
            get { return base.Icon; }
            set { base.Icon = value; }
        }

        public new ITemplateItemViewModel SelectedViewsetItem {
            get { return (ITemplateItemViewModel)base.SelectedViewsetItem; }
            set {
                // The previous value is compared after the base setter runs, so
                // PerformSelectionChanged runs only when the stored selection actually changed;
                // the getter's cast throws if the base holds an item that is not an
                // ITemplateItemViewModel.
                var previous = base.SelectedViewsetItem;
                base.SelectedViewsetItem = value;
                if (previous == base.SelectedViewsetItem) return;

                PerformSelectionChanged();
            }
        }

        public bool ShowQuadrants {
            get { return _showQuadrants; }
            set { CompareSetRaiseProperty(ref _showQuadrants, value, () => ShowQuadrants); }
        }

        public bool ShowGrid {
            get { return _showGrid; }
            set { CompareSetRaiseProperty(ref _showGrid, value, () => ShowGrid); }
        }

        public bool EnableCrosshairs {
            get { return _enableCrosshairs; }
            set { CompareSetRaiseProperty(ref _enableCrosshairs, value, () => EnableCrosshairs); }
        }

        public bool Snapping {
            get { return _snapping; }
            set { CompareSetRaiseProperty(ref _snapping, value, () => Snapping); }
        }

        public Point CrosshairsIntersection {
            get { return _crosshairsIntersection; }
            private set { CompareSetRaiseProperty(ref _crosshairsIntersection, value, () => CrosshairsIntersection); }
        }
        #endregion

        #region IInstanceViewModel Members

        IReadOnlyList<IInstanceItemViewModel> IInstanceViewModel.ViewsetItems {
            get { return ViewsetItems; }
        }

        IInstanceItemViewModel IInstanceViewModel.SelectedViewsetItem {
            get { return SelectedViewsetItem; }
            // Assigning a non-template item through this interface throws InvalidCastException;
            // null passes the cast.
            set { SelectedViewsetItem = (ITemplateItemViewModel)value; }
        }

        #endregion

        #region IRenderingViewModel Members

        IReadOnlyList<IRenderingItemViewModel> IRenderingViewModel.ViewsetItems {
            get { return ViewsetItems; }
        }

        #endregion

        #region Event Handlers

        private void HandleItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Any change, including a clear, marks the template modified before the change is
            // copied into Items.
            IsModified = true;

            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.Cast<IInstanceItemViewModel>()) {
                        Items.Add(item);
                    }
                    break;
                    
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.Cast<IInstanceItemViewModel>()) {
                        Items.Remove(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Replace and Move throw, so ViewsetItems may only be added to, removed from
                    // or cleared; assigning through the indexer or calling
                    // ObservableCollection.Move would fail here.
                    throw new NotSupportedException();

                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();

                case NotifyCollectionChangedAction.Reset:
                    Items.Clear();
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Submode") {
                // Matches the property name as a string; odontograms are enabled only while the
                // submode is Normal and disabled in every other submode.
                ViewsetItems.ForEach(item => item.IsOdontogramEnabled = Submode == Submode.Normal);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the currently selected templates item position to be inside the margins of the template instance. This occurs whenever the items position + delta are proven to be either negative or larger then the canvas of the template. Should no item be selected, this method is a no-op.
        /// </summary>
        /// <param name="delta">The vector clicked and dragged by the user.</param>
        private void UpdateSelectedTemplateItemPosition(Vector delta) {
            if (null == SelectedViewsetItem) {
                return;
            }

            // The delta is added to the item's current frame and rounded before clamping, so the
            // bounds checks below compare rounded values.
            var preCorrectedPosition = new Point(
                Math.Round(SelectedViewsetItem.Frame.X + delta.X, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero),
                Math.Round(SelectedViewsetItem.Frame.Y + delta.Y, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero)
            );
            var item = SelectedViewsetItem;
            // Clamps into the canvas: with TotalSize.Width 100 and frame width 30, X 80 gives 80 +
            // 30 > 100, so X becomes 70; X -5 becomes 0.
            var correctedX = (preCorrectedPosition.X < 0.0) ? 0.0 : ((SelectedViewsetItem.Frame.Width + preCorrectedPosition.X > TotalSize.Width) ? TotalSize.Width - SelectedViewsetItem.Frame.Width : preCorrectedPosition.X);
            var correctedY = (preCorrectedPosition.Y < 0.0) ? 0.0 : ((SelectedViewsetItem.Frame.Height + preCorrectedPosition.Y > TotalSize.Height) ? TotalSize.Height - SelectedViewsetItem.Frame.Height : preCorrectedPosition.Y);
            var corectedPosition = new Point(
                Math.Round(correctedX, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero),
                Math.Round(correctedY, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero)
            );
            // Only the location changes; the frame keeps its size.
            item.Frame = new Rect(corectedPosition, SelectedViewsetItem.Frame.Size);
        }

        private void SnapTemplateItem(ITemplateItemViewModel viewsetItem) {
            // Snapping applies only in Normal submode with Snapping on; otherwise the item stays
            // where the drag left it.
            if (null == viewsetItem || Submode != Submode.Normal || !Snapping) { //no-op
                return;
            }

            viewsetItem.Frame = new Rect(CalculateSnapPosition(viewsetItem), viewsetItem.Frame.Size);
        }

        private static string EnsureValidStringInput(string value) {
            string input;

            // Null gives an empty string.
            if (!string.IsNullOrWhiteSpace(value)) {
                // Trim removes leading and trailing whitespace; the control-character filter then
                // removes any that remain inside, so "  ab\tc " becomes "abc".
                input = value.Trim();
            }
            else {
                input = string.Empty;
            }

            if (input != string.Empty) {
                input = new string(input.Where(c => !char.IsControl(c)).ToArray());
            }

            return input;
        }

        /// <summary>
        /// Calculates the position when the snapping mode is active. This is needed, as the rounding of the frame is so high, that the moved template item is jumping a lot faster then one would expect when snapping, resulting in a bad user experience.
        /// </summary>
        /// <param name="viewsetItem">The irre viewset item.</param>
        /// <returns>The snapped Point.</returns>
        private static Point CalculateSnapPosition(IRenderingItemViewModel viewsetItem) {
            var frame = viewsetItem.Frame;
            // Converts the position to grid cells and adds half of Precision before flooring, so a
            // position just under a cell boundary moves up to that boundary; the cell count is
            // scaled back to units and rounded to NumberOfDigits, and Y is handled the same way
            // with cell height.
            var snappingX = Math.Floor(frame.X / ViewsetDefinitions.GridCellWidth + ViewsetDefinitions.Precision / 2) * ViewsetDefinitions.GridCellWidth;
            snappingX = Math.Round(snappingX, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero);
            var snappingY = Math.Floor(frame.Y / ViewsetDefinitions.GridCellHeight + ViewsetDefinitions.Precision / 2) * ViewsetDefinitions.GridCellHeight;
            snappingY = Math.Round(snappingY, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero);
            return new Point(snappingX, snappingY);
        }

        protected override void ReactOnSubmodeChanged() {
            // The base reaction runs first, and the selection changes below then see the new
            // submode.
            base.ReactOnSubmodeChanged();

            if (Submode == Submode.Normal) {

                //normal mode: make all irres selectable again
                foreach (var sivExtension in ViewsetItems) {
                    sivExtension.IsSelectable = true;
                }

                //set last selected
                if (null == SelectedViewsetItem) {
                    // Assigning through the setter calls PerformSelectionChanged, which returns at
                    // once outside Order mode, so restoring the selection assigns no order
                    // position.
                    SelectedViewsetItem = _lastSelectedBeforeReorder;
                }

                //reset last selected before reorder
                _lastSelectedBeforeReorder = null;
            }
            else if (Submode == Submode.Order) {

                //last selected before reorder: remember last selected irre
                _lastSelectedBeforeReorder = SelectedViewsetItem;

                //no irre should be selected when in order mode;
                SelectedViewsetItem = null;

                //reset order position counter
                _orderPositionCounter = 0;
            }
        }

        /// <summary>Performs the code needed to handle the ordering of the template items. Whenever the selection changes, this method will run, doing all work needed to bring this view model into a proper state for the new selection.</summary>
        private void PerformSelectionChanged() {
            // In Order mode, each newly selected item is made unselectable, so choosing it again
            // does nothing; it takes the next position and swaps with the item that held it. With
            // A=1, B=2, C=3, choosing C gives C=1 and A=3; choosing B then gives B=2, a swap with
            // itself; the counter is 2 = Count - 1, so the mode returns to Normal and A keeps 3.
            if (null == SelectedViewsetItem) {
                return;
            }

            if (!SelectedViewsetItem.IsSelectable) {
                return;
            }

            if (Submode != Submode.Order) { 
                return;
            }

            SelectedViewsetItem.IsSelectable = false;

            if (ViewsetItems.Count > _orderPositionCounter) {
                _orderPositionCounter++;
                var currentOrderPosition = SelectedViewsetItem.OrderPosition;
                // First throws InvalidOperationException unless some item holds the counter value,
                // so order positions must run from 1 to Count.
                var nextItem = ViewsetItems.First(element => element.OrderPosition == _orderPositionCounter);

                SelectedViewsetItem.OrderPosition = _orderPositionCounter;
                nextItem.OrderPosition = currentOrderPosition;
            }

            // Once Count - 1 positions are handed out, the last one is fixed, so reordering ends;
            // a single item ends it on its first selection.
            if (ViewsetItems.Count - 1 <= _orderPositionCounter) {
                Submode = Submode.Normal;
            }
        }

        #endregion

        #region IInputHandler Members

        public override void StartMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data) {
            var e = data as MouseEventArgs;

            if (IsMovementOngoing) {
                return;
            }

            // Dragging starts only in Normal submode with the left button pressed over the item,
            // and only if no drag is already running.
            if (Submode != Submode.Normal) {
                return;
            }

            if (e == null) {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed) {
                return;
            }

            if (listBoxItem == null) {
                return;
            }

            if (!listBoxItem.IsMouseOver) {
                return;
            }

            IsMovementOngoing = true;
            _movingViewsetItem = viewsetItem;

            if (ViewsetItems.Any()) {
                var maxZIndex = ViewsetItems.Max(item => item.ZIndex);
                // Raises the dragged item above the others, e.g. a top z-index of 5 gives 6; a top
                // value of int.MaxValue is kept as is.
                _movingViewsetItem.ZIndex = maxZIndex == int.MaxValue ? maxZIndex : maxZIndex + 1;
            }

            CrosshairsIntersection = Snapping ? CalculateSnapPosition(_movingViewsetItem) : _movingViewsetItem.Frame.Location;

            // Capturing the mouse lets Move and StopMove get events even after the pointer leaves
            // the item.
            _startPosition = Mouse.GetPosition(listBoxItem);
            listBoxItem.CaptureMouse();
        }

        public override void Move(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data) {
            var e = data as MouseEventArgs;

            if (!IsMovementOngoing) {
                return;
            }

            if (null == e) {
                return;
            }

            if (_movingViewsetItem == null) {
                return;
            }

            if (viewsetItem != _movingViewsetItem) {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed) {
                return;
            }

            // UpdateSelectedTemplateItemPosition moves SelectedViewsetItem, so this check keeps
            // the moved item and the dragged item the same.
            if (SelectedViewsetItem != _movingViewsetItem) {
                return;
            }

            // Walks up the visual tree to the enclosing ListBox and releases any capture it holds,
            // so the item itself can hold the mouse capture.
            DependencyObject parent = listBoxItem;
            while (parent != null && !(parent is ListBox)) {
                parent = VisualTreeHelper.GetParent(parent);
            }
            var listBox = parent as ListBox;
            if (listBox != null && listBox.IsMouseCaptured) {
                listBox.ReleaseMouseCapture();
            }

            if (!listBoxItem.IsMouseCaptured) {
                listBoxItem.CaptureMouse();
            }

            // IsMoving turns on only once an actual move arrives, whereas IsMovementOngoing is
            // already on from StartMove.
            IsMoving = true;
            UpdateSelectedTemplateItemPosition(e.GetPosition(listBoxItem) - _startPosition);
            CrosshairsIntersection = Snapping ? CalculateSnapPosition(_movingViewsetItem) : _movingViewsetItem.Frame.Location;
        }

        public override void StopMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data) {
            if (!IsMovementOngoing) {
                return;
            }

            if (_movingViewsetItem == null) {
                return;
            }

            if (viewsetItem != _movingViewsetItem) {
                return;
            }

            listBoxItem.ReleaseMouseCapture();
            // Crosshairs are computed from the unsnapped frame before SnapTemplateItem moves the
            // item, and z-indices are rearranged after the final position is set.
            CrosshairsIntersection = Snapping ? CalculateSnapPosition(_movingViewsetItem) : _movingViewsetItem.Frame.Location;
            SnapTemplateItem((ITemplateItemViewModel)_movingViewsetItem);
            RearrangeZIndices();

            // Clearing the drag state last makes later Move and StopMove calls return early until
            // the next StartMove.
            _movingViewsetItem = null;
            IsMoving = false;
            IsMovementOngoing = false;
        }
        #endregion
    }
}
