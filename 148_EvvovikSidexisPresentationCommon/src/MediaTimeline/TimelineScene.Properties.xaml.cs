/*
 * Exposes TimelineScene's state (selection, item count, workstation and light positions) and turns
 * wheel, touch, mouse, drop and key input into coverflow scrolling and selection. Assigning
 * DataContext reaches OnPropertyChanged, which feeds the private ViewModel setter. That setter
 * detaches handlers from the old view model, attaches the new one and rebuilds the carpet.
 * Scrolling goes through ScrollTo, which reduces any delta to one step and asks the current view
 * model for the neighbouring coverflow before MarkForScrolling. The static handlers take (object,
 * object), cast the sender to TimelineScene and forward to instance methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using DragAction = System.Windows.DragAction;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation;
using System.Runtime.ExceptionServices;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Controls.OpenMedia;
using System.Windows.Controls.Primitives;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene : UserControl, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Returns null when no view model is attached. The projection is lazy, and selected
        /// entries that are not TimelineMediaItemViewModel appear as null elements rather than
        /// being skipped.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> SelectedItems {
            get {if(_viewModel != null)return _viewModel.Current.SelectedItems.Select(x => (x as TimelineMediaItemViewModel)?.MediaSummaryContainer);
                        return null;}
        }

        public int TimelineItemsCount
        {
            get
            {
                // Count() enumerates Items on every read. A missing view model yields 0, which
                // ScrollTo relies on before touching _viewModel.
                return _viewModel != null ? _viewModel.Current.Items.Count() : 0;
            }
        }
        public IEnumerable<WorkstationItemViewModel> WorkstationItems => _workstationItems;
        public OpenMediaViewModel OpenMediaViewModel
        {
            get { return (OpenMediaViewModel) GetValue(OpenMediaViewModelProperty); }
            set { SetValue(OpenMediaViewModelProperty, value); }
        }
        public bool IsWorkstationOpen
        {
            get { return (bool) GetValue(IsWorkstationOpenProperty); }
            set { SetValue(IsWorkstationOpenProperty, value); }
        }

        public Point3D LightPosition
        {
            get { return (Point3D)GetValue(LightPositionProperty); }
            set { SetValue(LightPositionProperty, value); }
        }

        public Point3D CarpetLightPosition
        {
            get { return (Point3D)GetValue(CarpetLightPositionProperty); }
            set { SetValue(CarpetLightPositionProperty, value); }
        }

        public Point3D LightPositionNextCoverflow
        {
            get { return (Point3D)GetValue(LightPositionNextCoverflowProperty); }
            set { SetValue(LightPositionNextCoverflowProperty, value); }
        }

        private static bool IsInDesignMode
        {
            get
            {
                // The design-mode flag is computed once and cached in a static nullable. It comes
                // from the default metadata of IsInDesignModeProperty registered for
                // FrameworkElement.
                if (!_isInDesignMode.HasValue)
                {
                    DependencyProperty prop = DesignerProperties.IsInDesignModeProperty;
                    _isInDesignMode
                        = (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement))
                            .Metadata.DefaultValue;
                }
                return _isInDesignMode.Value;
            }
        }

        #endregion

        #region Methods

        private TimelineViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // A reference check, so reassigning the same instance neither re-registers
                // handlers nor rebuilds geometry.
                if (_viewModel == value) return;

                // Handlers are removed while _viewModel still points at the old instance; doing
                // this after the assignment would unregister from the new one and leave the old
                // subscriptions live.
                if (_viewModel != null)
                    UnregisterAllEventHandlers();
                _viewModel = value;
                // Setting DataContext re-enters OnPropertyChanged and this setter, but _viewModel
                // already equals value there, so the early return stops the recursion; that is why
                // the field is assigned first.
                DataContext = value;

                // Also receives null when the view model is cleared, so the fade-out animation
                // stops referring to a detached view model.
                _fadeOutAnimatable.TimelineViewModel = _viewModel;

                if (_viewModel != null)
                {
                    SetCurrentViewModelView();
                    RegisterAllEventHandlers();

                    SetCarpetGeometry();
                }
            }
        }

        private Point MousePositionWhenClickedOnImage
        {
            set { _mousePositionWhenClickedOnImage = value; }
            get { return _mousePositionWhenClickedOnImage; }
        }

        /// <summary>
        /// Positions are spaced linearly from the front offset: position 0 gives
        /// FRONT_DISTANCE_BETWEEN_ITEMS, and position 3 gives FRONT_DISTANCE_BETWEEN_ITEMS + 3 *
        /// DISTANCE_BETWEEN_ITEMS.
        /// </summary>
        public static double GetCoverflowCoordinateForPosition(int position)
        {
            return FRONT_DISTANCE_BETWEEN_ITEMS + DISTANCE_BETWEEN_ITEMS * position;
        }

        public void ClearSelectedItems()
        {
            if (_viewModel != null && _viewModel.Current.SelectedItems != null)
            {
                // Iterates a copy, so changes to SelectedItems caused by clearing IsSelected
                // cannot disturb the loop.
                foreach (var selectedItem in _viewModel.Current.SelectedItems.ToList())
                {
                    selectedItem.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Returns true only when a neighbouring coverflow exists and was marked for scrolling.
        /// Returns false for an empty timeline, a missing view model, or the first or last
        /// coverflow.
        /// </summary>
        public bool ScrollTo(int delta)
        {
            if (TimelineItemsCount == 0)
                return false;

            // Only the sign matters, and zero counts as positive. For example, -240 becomes -1,
            // which is then negated into a relative offset of +1.
            if (delta < 0)
                delta = -1;
            else
                delta = 1;

            var viewModel = _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, -delta);

            if (viewModel == null)
                return false;

            MarkForScrolling(viewModel);

            return true;
        }

        #endregion

        #region Events Handler

        protected override void OnDrop(DragEventArgs e)
        {
            // The local-drop flag is set for every drop, even when the payload lacks "ImageData"
            // and the workstation stays open.
            _isLocalDrop = true;

            if (!e.Data.GetDataPresent("ImageData"))
                return;

            IsWorkstationOpen = false;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A DataContext that is not a TimelineViewModel becomes null, which detaches the
            // current view model.
            if (e.Property == DataContextProperty)
                ViewModel = e.NewValue as TimelineViewModel;
        }

        private static void ScrollingEvent(object sender, object e)
        {
            var scene = (TimelineScene) sender;

            if (scene == null) return;

            // The wheel delta is negated first: wheel up (Delta 120) arrives as -120, becomes -1,
            // and requests the coverflow at offset +1.
            scene.ScrollTo(-((MouseWheelEventArgs) e).Delta);
        }

        private static void Viewport3DTouchUp(object sender, object e)
        {
            var scene = (TimelineScene) sender;

            if (scene == null) return;

            // Completes the touch gesture whose position Viewport3DTouchDown stored through
            // UpdateTouchPosition.
            scene.ProcessTouchUpEvent(((TouchEventArgs) e).GetTouchPoint(scene));
        }

        private static void Viewport3DTouchDown(object sender, object e)
        {
            var scene = (TimelineScene) sender;

            if (scene == null) return;

            scene.UpdateTouchPosition(((TouchEventArgs) e).GetTouchPoint(scene));
        }

        private static void TimelineSceneMouseLeftButtonUp(object sender, object e)
        {
            var scene = sender as TimelineScene;

            // The as-cast plus null-conditional call ignores senders that are not a TimelineScene.
            scene?.TimelineSceneFinishDragInteraction();
        }

        private static void MouseMoveHandler(object sender, object e)
        {
            var scene = sender as TimelineScene;

            scene?.ViewportMouseMoveAfterImageMouseDown((MouseEventArgs) e);
        }

        /// <summary>
        /// Passes the new value on to both the patient and the session view models so they use the
        /// same open media view model; before a view model is attached it does nothing.
        /// </summary>
        private static void OpenMediaViewModelChanged(object timelineScene, object oldValue, object newValue)
        {
            if (((TimelineScene)timelineScene)._viewModel == null) return;
            ((TimelineScene)timelineScene)._viewModel.TimelineMediaViewModel.OpenMediaViewModel = (OpenMediaViewModel)newValue;
            ((TimelineScene)timelineScene)._viewModel.TimelineSessionViewModel.OpenMediaViewModel = (OpenMediaViewModel)newValue;
        }

        #endregion

        #region TimelineSceneMouseDrag & KeyDown Event Handler

        /// <summary>
        /// Deletion only applies in session mode; when Current is any other view model, nothing
        /// happens.
        /// </summary>
        private void DeleteItem()
        {
            var container = _viewModel.Current as TimelineSessionViewModel;

            if (container == null) return;

            container.DeleteSelectedSession();
        }

        /// <summary>
        /// Shift selects the range from the initial item to the last activated item. Ctrl selects
        /// it while keeping the existing selection. No modifier clears every item first, so only
        /// the activated item remains selected. With no activated item, the latest item of the
        /// current coverflow is activated instead.
        /// </summary>
        private void SelectActivatedItem(TimelineView.KeyModifiers keyKeyModifier = TimelineView.KeyModifiers.None)
        {
            if (_lastActivatedItem != null)
            {
                // Stops when the activated item belongs to the container that is not current, for
                // example after a patient/session switch.
                if (!_currentCoverflowsContainer.ContainsItem(_lastActivatedItem))
                    return;

                if (keyKeyModifier == TimelineView.KeyModifiers.Shift)
                    SelectFromInitialItemTo(_lastActivatedItem);
                else if (keyKeyModifier == TimelineView.KeyModifiers.Ctrl)
                    SelectItem(_lastActivatedItem, keyKeyModifier, true);

                else
                {
                    _currentCoverflowsContainer.DeselectAllItems();
                    SelectItem(_lastActivatedItem, keyKeyModifier, false);
                }
            }

            else if (_currentCoverflowsContainer.CurrentCoverflow != null)
                ActivateLatestInCoverflow(_currentCoverflowsContainer.CurrentCoverflow);
        }

        #endregion

        #region Private EventHandlers

        private void SetupEventHandlers()
        {
            // Subscriptions use +=, so each call adds another handler. The media and session
            // containers share the same hover and click handlers, so both modes react identically.
            _timelineSwitchAnimation.TimelineSwitchAnimationCompleted += OnSwitchAnimationCompleted;
            _timelineSwitchAnimation.PatientSessionSwitchAction += OnSwitchCurrentViewMode;

            CoverflowsMediaContainer.ItemMouseEnterEvent += OnItemMouseEnterEvent;
            CoverflowsSessionContainer.ItemMouseEnterEvent += OnItemMouseEnterEvent;
            CoverflowsMediaContainer.ItemMouseLeaveEvent += OnItemMouseLeaveEvent;
            CoverflowsSessionContainer.ItemMouseLeaveEvent += OnItemMouseLeaveEvent;
            CoverflowsMediaContainer.ItemClickedEvent += ImageItemClicked;
            CoverflowsSessionContainer.ItemClickedEvent += ImageItemClicked;

            this.IsVisibleChanged += VisibleChangedEvent;

            Viewport.MouseUp += ViewportOnMouseUp;
        }
        #region ScrollingEventModifier
        /// <summary>
        /// Moves one coverflow in the given direction. With no neighbour it falls back to the
        /// current coverflow, so coverflowTimeline is null only when there is no current coverflow
        /// at all.
        /// </summary>
        private void NavigateVertical(int direction,
            TimelineView.KeyModifiers mod = TimelineView.KeyModifiers.None)
        {
            // _viewModel is dereferenced here, before the HasCurrentCoverflow guard below.
            var coverflowTimeline =
                _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, direction)
                ?? _currentCoverflowsContainer.CurrentCoverflow;
            
            if (!HasCurrentCoverflow())
                return;

            switch (mod)
            {
                // No modifier scrolls and makes the latest item of the target coverflow the only
                // selection.
                case TimelineView.KeyModifiers.None:
                    if (coverflowTimeline != null)
                    {
                        MarkForScrolling(coverflowTimeline);
                        SelectLatestInCoverflowExclusive(coverflowTimeline, mod);
                    }
                    else
                    {
                        ScrollTo(-direction);
                    }
                    break;


                case TimelineView.KeyModifiers.Shift:
                    // Shift scrolls but only activates the latest item, leaving the selection
                    // unchanged.
                    if (coverflowTimeline != null)
                    {
                        MarkForScrolling(coverflowTimeline);
                        ActivateLatestInCoverflow(coverflowTimeline);
                    }
                    else
                    {
                        ScrollTo(-direction);
                        ActivateLatestInCoverflow(coverflowTimeline);
                    }
                    break;


                // Ctrl neither scrolls nor changes coverflow. It extends the selection from the
                // initial item to the last activated item, and does nothing without one.
                case TimelineView.KeyModifiers.Ctrl:

                    if (_lastActivatedItem != null)
                    {
                        SelectFromInitialItemTo(_lastActivatedItem);
                    }
                    break;
            }
        }
        #endregion

        #endregion
    }
}
