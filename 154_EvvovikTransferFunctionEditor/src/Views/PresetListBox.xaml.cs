/*
 * Lets the user reorder presets in a horizontal list box by drag and drop. A left-button press
 * records the start point and scroll offset, and a move of more than 10 units starts a blocking
 * DoDragDrop that shows two adorners: a copy of the item that follows the cursor and a marker for
 * the insertion slot. On each DragOver the list scrolls near its edges, the hovered item and side
 * are found, the marker is moved and the resulting index is stored in _dropTargetIndex. Drop then
 * reorders the view model's preset collection with that stored index, selects the moved preset and
 * asks the model to save the new arrangement.
 */
namespace Evvovik.TransferFunctionEditor.Views
{
    #region Namespaces

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using ViewModels;
    #endregion

    /// <summary>
    ///     Interaction logic for PresetListBox.xaml
    /// </summary>
    public partial class PresetListBox
    {
        #region Fields

        /// <summary>
        /// Written by UpdateTargetDropIndex on every DragOver and read by the Drop handler; it
        /// keeps its last value between drags.
        /// </summary>
        private int _dropTargetIndex;
        /// <summary>
        /// Relative to lbxPresets. A negative X acts as "no press recorded", so
        /// ListBoxItem_OnMouseMove starts no drag until a left-button press has set a real
        /// position.
        /// </summary>
        private Point _dragStartPosition;
        /// <summary>
        /// Horizontal scroll offset at the press. DragScopeOnPreviewDragOver subtracts it so that
        /// scrolling during the drag is added to the drag adorner's offset.
        /// </summary>
        private double _dragStartScrollOffset;
        /// <summary>
        /// Last X given to the insertion marker. A value of 0 makes MovePreviewInsertionAdorner
        /// write the offset unconditionally.
        /// </summary>
        private double _previousInsertionPosition;
        private PresetDragAdorner _presetDragAdorner;
        private PreviewInsertPositionAdorner _previewInsertPositionAdorner;
        private AdornerLayer _adornerLayer;
        private TransferFunctionEditorViewModel _editorViewModel;
        /// <summary>
        /// Index of the hovered preset whose right neighbour's position is cached in
        /// _nextPresetXPosition. It is set to -1 at each drag start so the first right-half hover
        /// recomputes that position.
        /// </summary>
        private int _previouslyHoveredDropTargetIndex;
        /// <summary>
        /// Left edge of the preset to the right of the hovered one, measured from the list box's
        /// left edge.
        /// </summary>
        private double _nextPresetXPosition;
        /// <summary>
        /// Filled lazily by the ScrollViewer property.
        /// </summary>
        private ScrollViewer _listBoxScrollViewer;

        #endregion

        #region Constructors

        public PresetListBox()
        {
            // (-1, -1) keeps mouse moves from starting a drag before a left-button press has been
            // seen.
            _dragStartPosition = new Point(-1, -1);
            _presetDragAdorner = null;
            _listBoxScrollViewer = null;
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the scroll viewer.
        /// </summary>
        /// <value>
        /// The scroll viewer.
        /// </value>
        protected ScrollViewer ScrollViewer
        {
            get
            {
                // The template's ScrollViewer is searched once and then cached. While no
                // ScrollViewer is found the field stays null, so every access searches again.
                if (_listBoxScrollViewer == null)
                {
                    _listBoxScrollViewer = GetDescendantByType(this, typeof(ScrollViewer)) as ScrollViewer;
                }

                return _listBoxScrollViewer;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the descendant by type.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="type">The type.</param>
        private static Visual GetDescendantByType(Visual element, Type type)
        {
            // Depth-first, pre-order search that returns the first element whose runtime type
            // equals the given type exactly; subclasses of that type do not match.
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }

            Visual foundElement = null;

            // Applying the template first makes a templated control build its visual children, so
            // they can be counted and searched below.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0;
                i < VisualTreeHelper.GetChildrenCount(element);
                i++)
            {
                // A child that is not a Visual becomes null here, and the recursive call returns
                // null for it.
                foundElement = GetDescendantByType(VisualTreeHelper.GetChild(element, i)
                    as Visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }

        /// <summary>
        /// Handles the loaded event of the preset list box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void PresetListBox_OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // The view model is captured once when the control loads. The handlers below read it
            // from this field, not from DataContext.
            _editorViewModel = DataContext as TransferFunctionEditorViewModel;
        }

        /// <summary>
        /// Listes the box item_ on mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void ListBoxItem_OnMouseDown(object sender, MouseEventArgs eventArgs)
        {
            if (eventArgs.LeftButton == MouseButtonState.Pressed)
            {
                // Both the start point and the scroll offset are taken relative to lbxPresets, so
                // the later drag deltas are computed in the same coordinate space.
                _dragStartPosition = eventArgs.GetPosition(lbxPresets);
                _dragStartScrollOffset = ScrollViewer.HorizontalOffset;

                ListBoxItem draggedListBoxItem = sender as ListBoxItem;

                // Last selected element must be reset, otherwise the selectionchange event will not
                // be fired if the same element is selected
                if ((draggedListBoxItem != null) && (draggedListBoxItem.DataContext == _editorViewModel.SelectedTransferFunction))
                {
                    _editorViewModel.SelectedTransferFunction.ResetPreset();
                }
            }
        }

        /// <summary>
        /// Starts the adorner dragging.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void StartAdornerDragging(object sender, MouseEventArgs eventArgs)
        {
            // Places two adorners on the adorner layer, hides the real item and runs DoDragDrop;
            // cleanup happens after DoDragDrop returns.
            ListBoxItem draggedListBoxItem = sender as ListBoxItem;
            if (draggedListBoxItem != null)
            {
                ScrollViewer scrollViewer = GetDescendantByType(this, typeof(ScrollViewer)) as ScrollViewer;
                // The list box's ActualHeight is passed to the insertion marker. It is reduced by
                // 20 when the horizontal scroll bar is shown.
                double elementWidth = lbxPresets.ActualHeight;

                if ((scrollViewer != null) && (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible))
                {
                    elementWidth -= 20;
                }

                FrameworkElement itemsPanel = lbxPresets;
                _previewInsertPositionAdorner = new PreviewInsertPositionAdorner(itemsPanel, 0, elementWidth, 6);
                // PreviewDragOver is subscribed only for this drag and unsubscribed once
                // DoDragDrop returns.
                itemsPanel.PreviewDragOver += DragScopeOnPreviewDragOver;
                _presetDragAdorner = new PresetDragAdorner(draggedListBoxItem);

                _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                _adornerLayer.Add(_previewInsertPositionAdorner);
                _adornerLayer.Add(_presetDragAdorner);
                // Hiding the dragged item leaves only its adorner copy visible while it moves.
                draggedListBoxItem.Visibility = Visibility.Hidden;

                _previouslyHoveredDropTargetIndex = -1;

                // DoDragDrop blocks until the drop or cancel. The lines after it run in either
                // case: they show the item again, remove both adorners and detach the handler.
                DragDrop.DoDragDrop(draggedListBoxItem, draggedListBoxItem.DataContext, DragDropEffects.Move);
                draggedListBoxItem.Visibility = Visibility.Visible;
                AdornerLayer.GetAdornerLayer(itemsPanel).Remove(_previewInsertPositionAdorner);
                AdornerLayer.GetAdornerLayer(itemsPanel).Remove(_presetDragAdorner);
                itemsPanel.PreviewDragOver -= DragScopeOnPreviewDragOver;
            }
        }

        /// <summary>
        /// Drags the scope on preview drag over.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="dragEventArgs">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void DragScopeOnPreviewDragOver(object sender, DragEventArgs dragEventArgs)
        {
            Point mousePos = dragEventArgs.GetPosition(lbxPresets);
            // Scrolling during the drag is added to the cursor delta. Example: press at X=50 with
            // offset 0, cursor now at X=120 after scrolling by 30, so OffsetX = (120-50) + 30 =
            // 100.
            double horizontalOffset = ScrollViewer.HorizontalOffset - _dragStartScrollOffset;
            _presetDragAdorner.OffsetX = (mousePos.X - _dragStartPosition.X) + horizontalOffset;
            _presetDragAdorner.OffsetY = mousePos.Y - _dragStartPosition.Y;
        }

        /// <summary>
        /// Prests the list box item_ on mouse move.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void ListBoxItem_OnMouseMove(object sender, MouseEventArgs eventArgs)
        {
            // A drag starts only if a press was recorded (X > 0) and the left button is still
            // held.
            if ((_dragStartPosition.X > 0) && (eventArgs.LeftButton == MouseButtonState.Pressed))
            {
                Point tmpMousePos = eventArgs.GetPosition(lbxPresets);
                Vector diff = tmpMousePos - _dragStartPosition;

                // Euclidean distance threshold. Example: press at (50,20) and move to (58,27)
                // gives a length of about 10.63, so the drag starts.
                if (diff.Length > 10)
                {
                    // The start point becomes the point where the threshold was crossed, so the
                    // adorner offsets are measured from there.
                    _dragStartPosition = tmpMousePos;
                    if (sender is ListBoxItem)
                    {
                        StartAdornerDragging(sender, eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the target index for mouse position.
        /// </summary>
        /// <param name="dropPosition">The drop position.</param>
        /// <param name="targetX">The target x.</param>
        private int GetTargetIndexForMousePos(Point dropPosition, out double targetX)
        {
            // Container positions are compared through screen coordinates, with the list box's own
            // screen origin subtracted.
            Point listBoxAbsPosition = lbxPresets.PointToScreen(new Point(0, 0));
            int targetIndex = 0;
            bool found = false;
            targetX = 0;
            // Keeps the last preset whose left edge is at or left of the cursor and stops at the
            // first one to its right after a match. Example: left edges 0, 110 and 220 with the
            // cursor at X=150 return index 1 and targetX 110. With no match the result is index 0
            // and targetX 0.
            for (int i = 0; i < _editorViewModel.TransferFunctionPresets.Count; i++)
            {
                TransferFunctionPresetViewModel tmpPreset = _editorViewModel.TransferFunctionPresets[i];
                var container = lbxPresets.ItemContainerGenerator.ContainerFromItem(tmpPreset) as UIElement;
                // Presets without a generated container have no on-screen position and are
                // skipped.
                if (container == null)
                {
                    continue;
                }

                Point containerAbsPosition = container.PointToScreen(new Point(0, 0));
                var distanceFromListBox = containerAbsPosition.X - listBoxAbsPosition.X;
                if (distanceFromListBox <= dropPosition.X)
                {
                    found = true;
                    targetIndex = i;
                    targetX = distanceFromListBox;
                }
                else
                {
                    if (found)
                    {
                        break;
                    }
                }
            }

            return targetIndex;
        }

        /// <summary>
        /// Scrolls the list box while dragging.
        /// </summary>
        /// <param name="listElementWidth">Width of the list element.</param>
        /// <param name="mousePositionInsideListbox">The mouse position inside listbox.</param>
        private void ScrollListBoxWhileDragging(double listElementWidth, Point mousePositionInsideListbox)
        {
            // Within one element width of either edge, each DragOver scrolls one line. Example:
            // width 100 in a 600-wide list scrolls left below X=100 and right above X=500.
            if (mousePositionInsideListbox.X < listElementWidth)
            {
                var scrollViewer = ScrollViewer;
                if (scrollViewer != null)
                {
                    scrollViewer.LineLeft();
                }
            }
            else if (mousePositionInsideListbox.X > lbxPresets.ActualWidth - listElementWidth)
            {
                ScrollViewer?.LineRight();
            }
        }

        /// <summary>
        /// Moves the insertion adorner.
        /// </summary>
        /// <param name="newoffset">The newoffset.</param>
        private void MovePreviewInsertionAdorner(double newoffset)
        {
            // Writes OffsetX when no position has been stored yet (0), or when the new offset
            // differs from the stored one. This field is not reset between drags.
            if (_previousInsertionPosition == 0)
            {
                _previewInsertPositionAdorner.OffsetX = newoffset;
                _previousInsertionPosition = newoffset;
            }
            else
            {
                if (newoffset != _previousInsertionPosition)
                {
                    _previewInsertPositionAdorner.OffsetX = newoffset;
                    _previousInsertionPosition = newoffset;
                }
            }
        }

        /// <summary>
        /// Updates the index of the target drop.
        /// </summary>
        /// <param name="indexOfDraggedElement">Index of the index of dragged element.</param>
        /// <param name="currentDropTargetIndex">Index of the current drop target.</param>
        /// <param name="insertOnRightSide">if set to <c>true</c> [insert on right side].</param>
        private void UpdateTargetDropIndex(int indexOfDraggedElement, int currentDropTargetIndex, bool insertOnRightSide)
        {
            // Turns the hovered index and side into the index Drop uses. Example: dragging index 1
            // over index 3 on its left half gives 2, and dragging index 3 over index 1 on its
            // right half also gives 2. Otherwise the hovered index is kept.
            int newTargetDropIndex = currentDropTargetIndex;

            if (currentDropTargetIndex > indexOfDraggedElement)
            {
                if (!insertOnRightSide)
                {
                    newTargetDropIndex--;
                }
            }

            if ((currentDropTargetIndex < indexOfDraggedElement) && insertOnRightSide)
            {
                newTargetDropIndex++;
            }

            _dropTargetIndex = newTargetDropIndex;
        }

        /// <summary>
        /// Moves the insertion adorner.
        /// </summary>
        /// <param name="listBoxElementWidth">Width of the list box element.</param>
        /// <param name="mouseDropPosition">The mouse drop position.</param>
        /// <param name="dropTargetXPosition">The drop target x position.</param>
        /// <param name="dropTargetIndex">Index of the drop target.</param>
        private bool MoveInsertionAdorner(double listBoxElementWidth, Point mouseDropPosition, double dropTargetXPosition, int dropTargetIndex)
        {
            double newOffset = 0;
            bool insertOnRightSide = true;

            // The left half of the hovered item puts the marker just before it, using the marker's
            // width plus 2. Example: an item at X=110, 100 wide, with the cursor at 140 (below
            // 160) gives offset 110 - width - 2.
            if (mouseDropPosition.X < dropTargetXPosition + 0.5 * listBoxElementWidth)
            {
                newOffset = dropTargetXPosition - _previewInsertPositionAdorner.Width - 2;
                insertOnRightSide = false;
            }
            else
            {
                // The right half has three cases: the item reaches the list box's right edge, the
                // hovered item is the last preset, or the marker goes just before the next preset.
                if (dropTargetXPosition + listBoxElementWidth >= lbxPresets.ActualWidth)
                {
                    // insert at far right
                    newOffset = lbxPresets.ActualWidth - _previewInsertPositionAdorner.Width;
                }
                // If we only have one preset we won't find an instance, we handle this case just below (>= instead of >)
                else if (dropTargetIndex + 1 >= _editorViewModel.TransferFunctionPresets.Count)
                {
                    // Insert at far right
                    newOffset = dropTargetXPosition + listBoxElementWidth + 14;
                }
                else
                {
                    // The next preset's position is looked up only when the hovered index changes,
                    // and the result is cached for later DragOver events over the same item.
                    if ((_previouslyHoveredDropTargetIndex != dropTargetIndex) || (_previouslyHoveredDropTargetIndex == -1))
                    {
                        var tmpObj = _editorViewModel.TransferFunctionPresets[dropTargetIndex + 1];
                        var tmpContainer = lbxPresets.ItemContainerGenerator.ContainerFromItem(tmpObj) as UIElement;
                        var containerPosition = tmpContainer.PointToScreen(new Point(0, 0));
                        Point listBoxAbsPosition = lbxPresets.PointToScreen(new Point(0, 0));

                        _nextPresetXPosition = containerPosition.X - listBoxAbsPosition.X;
                        _previouslyHoveredDropTargetIndex = dropTargetIndex;
                    }

                    newOffset = _nextPresetXPosition - _previewInsertPositionAdorner.Width - 2;
                }
            }

            MovePreviewInsertionAdorner(newOffset);

            return insertOnRightSide;
        }

        private void PresetListBox_OnDragOver(object sender, DragEventArgs eventArgs)
        {
            Point mouseDropPosition = eventArgs.GetPosition(lbxPresets);
            double dropTargetXPosition;

            // Drag data that is not a preset view model is ignored.
            TransferFunctionPresetViewModel sourceItem = eventArgs.Data.GetData(typeof(TransferFunctionPresetViewModel)) as TransferFunctionPresetViewModel;
            if (sourceItem == null)
            {
                return;
            }

            // The dragged preset's PreviewWidth serves as the item width for both edge scrolling
            // and the half split.
            double listElementWidth = sourceItem.PreviewWidth;

            ScrollListBoxWhileDragging(listElementWidth, mouseDropPosition);
            int dropTargetIndex = GetTargetIndexForMousePos(mouseDropPosition, out dropTargetXPosition);

            // The side returned here decides how UpdateTargetDropIndex adjusts the hovered index.
            bool insertOnRightSide = MoveInsertionAdorner(listElementWidth, mouseDropPosition, dropTargetXPosition, dropTargetIndex);

            int indexOfDraggedElement = lbxPresets.Items.IndexOf(sourceItem);

            UpdateTargetDropIndex(indexOfDraggedElement, dropTargetIndex, insertOnRightSide);
        }

        private void PresetListBox_OnDrop(object sender, DragEventArgs eventArgs)
        {
            TransferFunctionPresetViewModel sourceItem = eventArgs.Data.GetData(typeof(TransferFunctionPresetViewModel)) as TransferFunctionPresetViewModel;
            if (sourceItem == null)
            {
                return;
            }

            int removeIndex = lbxPresets.Items.IndexOf(sourceItem);

            // Check for no-op
            if (_dropTargetIndex == removeIndex)
            {
                if (_editorViewModel.SelectedTransferFunction != sourceItem)
                {
                    _editorViewModel.SelectedTransferFunction = sourceItem;
                }

                return;
            }

            // When moving right, the insert comes first, after the target, so the earlier original
            // index is still valid for removal. Example: A B C D, dragging B (1) with target 2,
            // inserts at 3 giving A B C B D, then removes at 1 giving A C B D.
            if (removeIndex < _dropTargetIndex)
            {
                _editorViewModel.TransferFunctionPresets.Insert(_dropTargetIndex + 1, sourceItem);
                lbxPresets.SelectedIndex = _dropTargetIndex + 1;
                _editorViewModel.TransferFunctionPresets.RemoveAt(removeIndex);

                lbxPresets.Items.Refresh();

                // The model receives the original index and the insertion index (1 and 3 in the
                // example above).
                _editorViewModel.Model.SavePresetArrangement(removeIndex, _dropTargetIndex + 1);
            }
            else
            {
                // When moving left, the insert before the original shifts it one place right.
                // Example: A B C D, dragging D (3) with target 1, inserts at 1 giving A D B C D,
                // then removes at 4 giving A D B C.
                int shiftedRemoveIndex = removeIndex + 1;
                // Equivalent to Count > removeIndex, with Count read before the insert.
                if (_editorViewModel.TransferFunctionPresets.Count + 1 > shiftedRemoveIndex)
                {
                    _editorViewModel.TransferFunctionPresets.Insert(_dropTargetIndex, sourceItem);
                    lbxPresets.SelectedIndex = _dropTargetIndex;
                    _editorViewModel.TransferFunctionPresets.RemoveAt(shiftedRemoveIndex);

                    lbxPresets.Items.Refresh();

                    _editorViewModel.Model.SavePresetArrangement(removeIndex, _dropTargetIndex);
                }
            }

            // Makes the view model's selection point at the moved preset after the collection has
            // changed.
            if (_editorViewModel.SelectedTransferFunction != sourceItem)
            {
                _editorViewModel.SelectedTransferFunction = sourceItem;
            }
        }

        private void LbxPresets_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the selected preset visible, including after Drop sets SelectedIndex.
            lbxPresets.ScrollIntoView(lbxPresets.SelectedValue);
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion
    }
}
