/*
 * Drags timeline images out of the scene, from the mouse press on an image to the end of the drop.
 * A press on an image in media view gathers the items to drag into _imageDataToDrag: the whole
 * selection if the image is selected, otherwise that image alone. It also records the press
 * position and captures the mouse to the scene's subtree. Later mouse moves start a WPF drag once
 * the pointer leaves the system drag threshold. While dragging, a cursor built from the first item
 * is shown through GiveFeedback. After the drop, selection and IsWorkstationOpen are adjusted
 * unless the drop was local.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Cursors;
using VelnoLin.Tools.Extensions;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DragEventArgs = System.Windows.DragEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene
    {
        /// <summary>
        /// The workstation is open only when a view model exists and either items are selected or a
        /// drag is under way. For example, with no selection and isDragAndDrop true, it opens.
        /// </summary>
        private void UpdateWorkstationState(bool isDragAndDrop)
        {
            if (_viewModel == null)
            {
                IsWorkstationOpen = false;
                return;
            }

            if (_viewModel.Current.SelectedItems.Count <= 0 && !isDragAndDrop)
            {
                IsWorkstationOpen = false;
                return;
            }

            IsWorkstationOpen = true;
        }

        private void TimelineSceneFinishDragInteraction()
        {
            // The single-argument Equals compares this scene with the captured element, so capture
            // is released only if the scene holds it.
            if (Equals(Mouse.Captured))
            {
                Mouse.Capture(null);
                Debug.WriteLine("Mouse.Capture(null)     _imageDataToDrag.Clear()      _isDragging = false");
            }

            _imageDataToDrag.Clear();
            _isDragging = false;
        }

        private void ViewportMouseMoveAfterImageMouseDown(MouseEventArgs e)
        {
            Point _imagePosition = e.GetPosition(Application.Current.MainWindow);
            // d is the press position minus the current one, both relative to the main window, so
            // only its size matters below.
            Vector d = MousePositionWhenClickedOnImage - _imagePosition;

            // One drag at a time, only while the left button is still down, and only when items
            // were gathered at the press.
            if (_isDragging)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (!_imageDataToDrag.IsNotNullOrEmpty())
            {
                return;
            }

            // Rect.Contains includes the edges. If both minimum distances were 4, a move of (3, 4)
            // stays inside, while (3, 5) leaves the rectangle and starts the drag.
            Rect dragDetectionRect = new Rect(0, 0, SystemParameters.MinimumHorizontalDragDistance, SystemParameters.MinimumVerticalDragDistance);

            if (!dragDetectionRect.Contains(new Point(Math.Abs(d.X), Math.Abs(d.Y))))
            {
                _isDragging = true;
                this.InitializeDragDrop();
            }
        }

        private void InitializeDragDrop()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Releases the subtree capture taken in InitializeImageDragging before the drag
            // begins.
            if (Equals(Mouse.Captured, this))
            {
                Mouse.Capture(null);
                Debug.WriteLine("Mouse.Capture(null)     _imageDataToDrag.Clear()      _isDragging = false");
            }

            Debug.WriteLine("InitializeDragDrop");

            if (_imageDataToDrag.Count == 0)
            {
                _isDragging = false;
                return;
            }

            // The cursor image comes from the first gathered item only, drawn at 150 by 150 with
            // the item count passed along.
            _cursorWithDragImage = CustomCursorPreparer.GetCustomCursor(_imageDataToDrag.First().BrushWithoutBorder, new Size(150, 150), _imageDataToDrag.Count, 150);
            UpdateWorkstationState(true);
            // The handler is attached only for the duration of this drag and removed at the end of
            // the method.
            GiveFeedback += GiveFeedbackWhenDragging;

            // Only gathered items whose IsSelected is true go into the data. Items that are not
            // TimelineMediaItemViewModel add null entries.
            DataObject dataObject = new DataObject("ImageData", _imageDataToDrag.Where(it => it.IsSelected).Select(it => (it as TimelineMediaItemViewModel)?.MediaSummaryContainer).ToList());
            // Reset before the drag, so only a drop handled during this DoDragDrop can mark it
            // local.
            _isLocalDrop = false;
            DragDropEffects effects = DragDropEffects.None;

            try
            {
                // DoDragDrop returns when the drop or cancel is done. Any exception is swallowed,
                // and effects stays None.
                effects = DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
            }
            catch (Exception)
            {
            }

            stopwatch.Stop();
            Debug.WriteLine("CustomCursorPreparer: " + stopwatch.ElapsedMilliseconds);

            // For a drop outside the scene, a Move deselects and forgets the dragged items, and a
            // Copy of exactly one item selects it. The workstation then follows the remaining
            // selection.
            if (!_isLocalDrop)
            {
                if (effects == DragDropEffects.Move && _imageDataToDrag.Count > 0)
                {
                    foreach (ITimelineItemViewModelBase timelineItemViewModelBase in _imageDataToDrag)
                    {
                        timelineItemViewModelBase.IsSelected = false;
                    }

                    _imageDataToDrag.Clear();
                }

                if (effects == DragDropEffects.Copy && _imageDataToDrag.Count == 1)
                {
                    _imageDataToDrag[0].IsSelected = true;
                }

                IsWorkstationOpen = _viewModel.Current.SelectedItems.Count != 0;
            }

            // Cleared so the first feedback of the next drag sets the cursor again.
            _givesCustomFeedback = false;
            GiveFeedback -= GiveFeedbackWhenDragging;
        }

        private void GiveFeedbackWhenDragging(object sender, System.Windows.GiveFeedbackEventArgs e)
        {
            // The cursor changes only when the effect switches between none and some, not on every
            // feedback event.
            bool givesCustomFeedback = e.Effects != DragDropEffects.None;

            Debug.WriteLine(e.Effects + " " + e.UseDefaultCursors);

            if (_givesCustomFeedback != givesCustomFeedback)
            {
                _givesCustomFeedback = givesCustomFeedback;

                if (_givesCustomFeedback)
                {
                    Mouse.SetCursor(Cursors.None);
                    Mouse.SetCursor(_cursorWithDragImage);
                }
                else
                {
                    Mouse.SetCursor(Cursors.No);
                    Mouse.SetCursor(Cursors.Arrow);
                }
            }

            // Marked handled so WPF does not replace the cursor set here with its default drag
            // cursors.
            e.Handled = true;
        }

        private void ImageItemMouseDown(object sender, ImageItemInteractionEventArgs e)
        {
            if (!(sender is ImagePresenterControl presenter))
            {
                return;
            }

            {
                // Drag preparation happens only in media view; other modes ignore the press.
                if (ViewMode.Equals(TimelineViewMode.MEDIA_VIEW))
                {
                    this.InitializeImageDragging(presenter);
                }
            }
        }

        /// <summary>
        /// A click on an image activates it (a medium is then shown through ItemActivated) and
        /// selects it by the keyboard's rules for the click's modifier: alone it is selected alone,
        /// Ctrl toggles it, Shift selects the range from the anchor. The scene takes the keyboard
        /// focus, so its keys go on from the clicked item.
        /// </summary>
        private void ImageItemClicked(ImageItemInteractionEventArgs e)
        {
            ActivateElementInCoverflow(e.TimelineItemViewModel);
            SelectActivatedItem(e.KeyKeyModifier);
            Focus();
        }

        private void SelectItem(ITimelineItemViewModelBase item, TimelineView.KeyModifiers keyKeyModifier, bool invertSelection = false)
        {
            if (item.IsNull())
            {
                return;
            }

            // With invertSelection the item's state is toggled; otherwise it is always selected.
            item.IsSelected = invertSelection ? !item.IsSelected : true;

            // Shift keeps the existing anchor for range selection; any other modifier moves the
            // anchor to this item.
            if (keyKeyModifier != TimelineView.KeyModifiers.Shift)
            {
                _initialSelectedItem = item;
            }

            Debug.WriteLine(item);
        }

        private void InitializeImageDragging(ImagePresenterControl presenter)
        {
            if (presenter.Data.IsNull())
            {
                return;
            }

            _imageDataToDrag.Clear();

            // A selected image drags the whole current selection, while an unselected one drags
            // only itself.
            if (presenter.IsSelected)
            {
                foreach (ITimelineItemViewModelBase timelineItemViewModelBase in _viewModel.Current.SelectedItems)
                {
                    _imageDataToDrag.Add(timelineItemViewModelBase);
                }
            }
            else
            {
                _imageDataToDrag.Add((ITimelineItemViewModelBase)presenter.Data);
            }

            // Stored relative to the main window, the same reference that
            // ViewportMouseMoveAfterImageMouseDown measures against.
            MousePositionWhenClickedOnImage = Mouse.GetPosition(Application.Current.MainWindow);

            _isDragging = false;

            if (!Equals(Mouse.Captured, this))
            {
                // Subtree capture keeps mouse moves arriving here when the pointer leaves the
                // image, so drag detection keeps working, and still lets the button-up over an
                // image reach that image, which raises its click.
                Mouse.Capture(this, CaptureMode.SubTree);
                Console.WriteLine("Mouse.Capture(this, CaptureMode.SubTree);");
            }
        }
    }
}
