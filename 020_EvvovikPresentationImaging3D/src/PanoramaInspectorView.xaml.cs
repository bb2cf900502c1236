/*
 * Lets the user drag an inspector window over a full panorama view and shift the inspected depth
 * with mouse drags. A left press on the window or on the viewport region captures the mouse and
 * records which drag started. OnMouseMove turns each pointer delta into a new canvas focus point
 * or a new ROI Y position, and releasing the button ends the drag. The view model's
 * PropertyChanged events drive zoom sizing and rebuild the opacity mask, which leaves the full
 * view visible only under the inspector window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Cursors;
using VelnoLin.Presentation.Scenes3D.ViewportScenes;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// Interaction logic for PanoramaInspectorView.xaml
    /// </summary>
    public partial class PanoramaInspectorView : IView<IPanoramaInspectorViewModel>
    {
        #region Constructors
        /// <summary>
        /// Constructor initializes component and sets Loaded event handling.
        /// </summary>
        public PanoramaInspectorView()
        {
            InitializeComponent();
            // Wiring waits for Loaded because the view model is taken from DataContext, which is
            // only reliable once the element is in the tree.
            Loaded += PanoramaInspectorViewLoaded;
        }
        #endregion

        #region Private fields
        private IPanoramaInspectorViewModel _viewModel;

        /// <summary>
        /// Pointer position relative to Main at the last handled move; each move works with the
        /// delta from this point.
        /// </summary>
        private Point _lastMousePosition;
        private DragState _dragged = DragState.NONE;
        #endregion

        #region Properties
        public IPanoramaInspectorViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel == value)
                    return;

                // Handlers move from the old view model to the new one, and the equality check
                // above keeps the same instance from being subscribed twice.
                DettachEvents(_viewModel);
                _viewModel = value;
                SetZoom();
                AttachEvents(_viewModel);
            }
        }
        #endregion

        #region Public methods
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Drags exist only while this control holds capture, which the two MouseLeftButtonDown
            // handlers take.
            if (!IsMouseCaptured)
                return;

            var position = e.GetPosition(Main);

            if (position.Equals(_lastMousePosition))
                return;

            var movedVector = position - _lastMousePosition;

            switch (_dragged)
            {
                case DragState.WINDOW:
                    {
                        // The focus point follows the pointer one to one. A move that would put it
                        // outside Main's bounds is dropped, but _lastMousePosition still advances
                        // below, so the window does not jump when the pointer returns.
                        var newPosition = ViewModel.FocusPointInCanvas + movedVector;

                        if (!newPosition.Equals(ViewModel.FocusPointInCanvas))
                        {
                            if (newPosition.X >= 0 && newPosition.Y >= 0 && 
                                newPosition.X <= Main.ActualWidth && newPosition.Y <= Main.ActualHeight)
                            {
                                PanoramaInspectorFullView.SetFocusPointInCanvas(newPosition);
                            }
                        }

                        Mouse.SetCursor(Cursors.ScrollAll);
                    }
                    break;

                case DragState.VIEWPORT:
                    {
                        // Vertical movement is scaled down tenfold and inverted, so dragging down
                        // 20 pixels lowers Y by 2.
                        double newYPosition = ViewModel.FocusPoint.RoiPosition.Y - movedVector.Y / 10;

                        // Y is clamped to 0.01 inside half the bounding thickness; a thickness of
                        // 4 gives a range of -1.99 to 1.99, while X and Z are kept.
                        var newPos = new Point3D
                        {
                            X = ViewModel.FocusPoint.RoiPosition.X,
                            Y = Math.Max(-ViewModel.BoundingThickness/2 + 0.01, Math.Min(newYPosition, ViewModel.BoundingThickness / 2 - 0.01)),
                            Z = ViewModel.FocusPoint.RoiPosition.Z
                        };

                        PanoramaInspectorFullView.SetSplineRoiPosition(newPos);

                        Mouse.SetCursor(CustomCursors.ZPlane);
                    }
                    break;
            }

            _lastMousePosition = position;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonUp(args);

            if (IsMouseCaptured)
            {
                // Releasing capture and resetting the state together stops further moves from
                // changing anything until a new press.
                ReleaseMouseCapture();
                _dragged = DragState.NONE;
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// Records which press started the current capture, so OnMouseMove knows whether to move
        /// the window or the depth.
        /// </summary>
        private enum DragState
        {
            NONE, 
            WINDOW,
            VIEWPORT,
        }

        private void AttachEvents(IPanoramaInspectorViewModel panoramaInspectorViewModel)
        {
            // Only view models deriving from ViewModelBase are listened to; others get no zoom or
            // mask updates.
            panoramaInspectorViewModel.InvokeIfTypeIs<ViewModelBase>(i => i.PropertyChanged += OnViewModelPropertyChanged);
        }

        private void DettachEvents(IPanoramaInspectorViewModel panoramaInspectorViewModel)
        {
            panoramaInspectorViewModel.InvokeIfTypeIs<ViewModelBase>(i => i.PropertyChanged -= OnViewModelPropertyChanged);
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("FocusPointInCanvas"))
            {
                UpdateOpacityMask();
            }

            if (e.PropertyName.Equals("Zoom"))
            {
                SetZoom();
            }
        }

        private void SetZoom()
        {
            if (ViewModel == null)
                return;

            // Both sizes scale linearly with Zoom; a zoom of 1.5 gives a 300-wide window and
            // 21-point title text.
            InspectorWindow.Width = 200.0*ViewModel.Zoom;
            Title.FontSize = 14.0*ViewModel.Zoom;
        }
       
        private void UpdateOpacityMask()
        {
            // Forces a layout pass so the ActualWidth and ActualHeight read below reflect the
            // latest zoom.
            UpdateLayout();

            // The window's top-left is its centre, the focus point, minus half its width and half
            // its height without the title bar.
            Point focuspoint = ViewModel.FocusPointInCanvas - new Vector(InspectorWindow.ActualWidth / 2, (InspectorWindow.ActualHeight - Titlebar.ActualHeight) / 2);
            GeometryGroup group = new GeometryGroup();
            group.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), PanoramaInspectorFullView.DesiredSize)));

            double focusWidth = InspectorWindow.ActualWidth;
            double focusHeight = InspectorWindow.ActualHeight - Titlebar.ActualHeight;

            focuspoint.X = Math.Min(focuspoint.X, PanoramaInspectorFullView.DesiredSize.Width);
            focuspoint.Y = Math.Min(focuspoint.Y, PanoramaInspectorFullView.DesiredSize.Height);

            double relativeWidth = PanoramaInspectorFullView.DesiredSize.Width - focuspoint.X;
            double relativeHeight = PanoramaInspectorFullView.DesiredSize.Height - focuspoint.Y;

            // When the window hangs off the left or top, the visible part shrinks by the overhang;
            // otherwise it is cut at the far edge. For example, with a 200-wide window in an
            // 800-wide view, X = -50 gives width 150 at X 0, and X = 700 gives width 100.
            focusWidth = (focuspoint.X < 0) ? Math.Max(focusWidth + focuspoint.X, 0) : Math.Min(focusWidth, relativeWidth);
            focusHeight = (focuspoint.Y < 0) ? Math.Max(focusHeight + focuspoint.Y, 0) : Math.Min(focusHeight, relativeHeight);

            focuspoint.X = Math.Max(0, focuspoint.X);
            focuspoint.Y = Math.Max(0, focuspoint.Y);

            group.Children.Add(new RectangleGeometry(new Rect(focuspoint, new Size(focusWidth, focusHeight))));
            // With the group's default even-odd fill, the two full-size rectangles cancel each
            // other and only the focus rectangle stays opaque. They also make the drawing span the
            // whole view, so with Stretch None and top-left alignment the mask lines up with the
            // view.
            group.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), PanoramaInspectorFullView.DesiredSize)));

            var drawingbrush = new DrawingBrush();
            drawingbrush.Drawing = new GeometryDrawing(Brushes.White, null, group);
            drawingbrush.Stretch = Stretch.None;
            drawingbrush.AlignmentX = AlignmentX.Left;
            drawingbrush.AlignmentY = AlignmentY.Top;

            PanoramaInspectorFullView.OpacityMask = drawingbrush;
        }

        private void PanoramaInspectorViewLoaded(object sender, RoutedEventArgs args)
        {
            ViewModel = (IPanoramaInspectorViewModel)DataContext;
            // Any later resize moves the view's edges, so the mask is recomputed against the new
            // size.
            SizeChanged += (s,e) => UpdateOpacityMask();
            UpdateOpacityMask();
        }

        private void ViewportMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click jumps the focus point straight to the click position instead of
            // starting a drag.
            if (e.ClickCount > 1)
                ViewModel.FocusPointInCanvas = e.GetPosition(Main);
            else
            {
                // Capture keeps move and button-up events coming to this control even when the
                // pointer leaves it during the drag.
                CaptureMouse();
                _lastMousePosition = e.GetPosition(Main);
                _dragged = DragState.VIEWPORT;
            }
            // Handled stops the press from bubbling to parent elements.
            e.Handled = true;
        }

        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
                ViewModel.FocusPointInCanvas = e.GetPosition(Main);
            else
            {
                CaptureMouse();
                _lastMousePosition = e.GetPosition(Main);
                _dragged = DragState.WINDOW;
            }
            e.Handled = true;
        }

        private void InspectorVisualFrame_OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Replaces the default drag-and-drop cursors with a cross while the drag runs.
            e.UseDefaultCursors = false;
            e.Handled = true;
            Mouse.SetCursor(Cursors.Cross);
        }

        #endregion
    }
}
