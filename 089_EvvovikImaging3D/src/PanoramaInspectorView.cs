/*
 * Shows an inspection window over a panorama and lets the user drag either that window or the
 * depth of a spline region. The viewport and window mouse-down handlers capture the mouse and
 * record which drag is active. The preview mouse-move override then turns each pointer
 * displacement into a new canvas focus point or a clamped depth, and button-up releases the
 * capture. The view model is read from DataContext on load. Its property changes resize the window
 * from model width and zoom, and rebuild an opacity mask that limits the full view to the window's
 * area.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Cursors;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.ViewportScenes;
using VelnoLin.Tools.Types;
using Evvovik.Imaging3D.Contracts;

namespace Evvovik.Imaging3D
{
    /// <summary>
    /// Interaction logic for PanoramaInspectorView.xaml
    /// </summary>
    public partial class PanoramaInspectorView : IView<IPanoramaInspectorViewModel>
    {
        private IPanoramaInspectorViewModel _viewModel;
        /// <summary>
        /// Pointer position in Main coordinates at the previous move, so each move applies only the
        /// displacement since then.
        /// </summary>
        private Point _lastMousePosition;

        /// <summary>
        /// Variable to assign if previewmousemove is on Inspected window or not
        /// </summary>
        private DragState _dragged;
        /// <summary>
        /// Selects what a captured mouse move edits: nothing, the window position, or the spline
        /// depth.
        /// </summary>
        private enum DragState { NONE, WINDOW, VIEWPORT }

        public PanoramaInspectorView()
        {
            InitializeComponent();
            // The view model is taken from DataContext, so it is read once the control has loaded.
            Loaded += PanoramaInspectorViewLoaded;
        }

        public IPanoramaInspectorViewModel ViewModel
        {
            get => _viewModel;

            set
            {
                // Skipping an identical instance avoids detaching and reattaching the same
                // handler.
                if (ReferenceEquals(_viewModel, value)) return;
                // The old model is unsubscribed before replacement, so its changes no longer
                // resize this view.
                DettachEvents(_viewModel);
                _viewModel = value;
                SetZoom();
                AttachEvents(_viewModel);
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Capture is only taken on a single-click mouse-down, so plain hovering changes
            // nothing.
            if (!IsMouseCaptured) return;

            var mousePosition = e.GetPosition(Main);

            if (mousePosition.Equals(_lastMousePosition)) return;

            var displacement = mousePosition - _lastMousePosition;


            switch (_dragged)
            {
                case DragState.NONE:
                    break;
                case DragState.VIEWPORT:
                    //Update 3d Extremities position
                    var splinePosition = ViewModel.FocusPoint.RoiPosition;
                    var thickness = -ViewModel.BoundingThickness / 2;
                    // Ten pixels of vertical drag move the depth by one unit, and downward drags
                    // lower it. With BoundingThickness 4 the depth stays within -1.99 to 1.99, so
                    // Y = 1.5 dragged up 10 px gives 2.5 and is cut to 1.99.
                    var newdepth = Math.Min(splinePosition.Y - displacement.Y / 10, ViewModel.BoundingThickness / 2 - 0.01);

                    splinePosition.Y = Math.Max(thickness + 0.01, newdepth);
                    splinePosition.Z = ViewModel.FocusPoint.RoiPosition.Z;

                    PanoramaInspectorFullView.SetSplineRoiPosition(splinePosition);
                    Cursor = VelnoLin.Presentation.Common.Cursors.CustomCursors.ZPlane;
                    break;
                case DragState.WINDOW:

                    // Update window position
                    var newPoint = ViewModel.FocusPointInCanvas + displacement;

                    // A focus point that would leave Main's bounds is ignored, but the last
                    // position is still updated below.
                    if (!newPoint.Equals(ViewModel.FocusPointInCanvas) && newPoint.X >= 0 && newPoint.Y >= 0 && newPoint.X <= Main.ActualWidth && newPoint.Y <= Main.ActualHeight)
                    {
                        PanoramaInspectorFullView.SetFocusPointInCanvas(newPoint);
                    }
                    Cursor = Cursors.ScrollAll;
                    break;
            }

            // Updated on every handled move, so displacements stay incremental rather than
            // relative to the drag start.
            _lastMousePosition = mousePosition;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonUp(args);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                _dragged = DragState.NONE;
            }
            // The cursor is reset even when no drag was active.
            Cursor = null;
        }

        private void AttachEvents(IPanoramaInspectorViewModel panoramaInspectorViewModel)
        {
            panoramaInspectorViewModel.InvokeIfTypeIs<ViewModelBase>(i => i.PropertyChanged += OnViewModelPropertyChanged);
        }

        private void DettachEvents(IPanoramaInspectorViewModel panoramaInspectorViewModel)
        {
            panoramaInspectorViewModel.InvokeIfTypeIs<ViewModelBase>(i => i.PropertyChanged -= OnViewModelPropertyChanged);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Width")) SetZoom();

            if (e.PropertyName.Equals("Zoom")) SetZoom();

            if (e.PropertyName.Equals("FocusPointInCanvas")) UpdateOpacityMask();
        }

        private void SetZoom()
        {
            if (ViewModel == null) return;
            // Model width 450 gives modelWidth 150 and a scale of 0.75. At zoom 2 the window width
            // is min(300, 300) = 300 and the font is min(21, 22) = 21. Width 900 at zoom 1 gives a
            // 200-wide window with 14-point text.
            var modelWidth = ViewModel.Model.Width / 3.0;
            var windowWidth = Math.Min(modelWidth, 200);
            var splineScaleFactor = modelWidth < 200 ? modelWidth / 200 : 1;
            InspectorWindow.Width = Math.Min(windowWidth * ViewModel.Zoom, 300);
            Title.FontSize = Math.Min(splineScaleFactor * 14 * ViewModel.Zoom, 22);
        }

        private void UpdateOpacityMask()
        {
            // Forces layout so ActualWidth and ActualHeight reflect any size just set by SetZoom.
            UpdateLayout();
            // Top-left of the window's content area when centred on the focus point, excluding the
            // title bar height.
            var point = ((ViewModel as IMediaFrameViewModel).FocusPointInCanvas - new Vector(InspectorWindow.ActualWidth / 2, (InspectorWindow.ActualHeight - Titlebar.ActualHeight) / 2));

            var group = new GeometryGroup();
            group.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), PanoramaInspectorFullView.DesiredSize)));

            var width = InspectorWindow.ActualWidth;
            var height = InspectorWindow.ActualHeight - Titlebar.ActualHeight;

            // X
            if (point.X < 0) { // Drawing over the left boundary
                // For a 200-wide window at X = -30, the hole becomes 170 wide and starts at 0.
                width = Math.Max(0, width + point.X); //Take new width for the canvas hole
                point.X = Math.Max(0, point.X); //Set X to 0, can't be negative
            } else {
                point.X = Math.Min(point.X, PanoramaInspectorFullView.DesiredSize.Width);
                // On the right side the hole is trimmed to the space left inside the full view.
                width = Math.Min(width, PanoramaInspectorFullView.DesiredSize.Width - point.X);
            }
            // Y
            if (point.Y < 0) { // Drawing over the upper boundary
                height = Math.Max(height + point.Y, 0); //Take new height for the canvas hole
                point.Y = Math.Max(0, point.Y); //Set Y to 0, can't be negative
            } else {
                point.Y = Math.Min(point.Y, PanoramaInspectorFullView.DesiredSize.Height);
                height = Math.Min(height, PanoramaInspectorFullView.DesiredSize.Height - point.Y);
            }

            group.Children.Add(new RectangleGeometry(new Rect(point, new Size(width, height))));
            // GeometryGroup uses even-odd filling by default. Outside the inner rectangle the area
            // is covered twice and stays transparent, while inside it is covered three times and
            // is painted. The full view is therefore visible only through the window rectangle.
            group.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), PanoramaInspectorFullView.DesiredSize)));

            DrawingBrush brush = new DrawingBrush();
            // No stretching and top-left alignment keep the mask in the full view's own unscaled
            // coordinates.
            brush.Stretch = Stretch.None;
            brush.AlignmentX = AlignmentX.Left;
            brush.AlignmentY = AlignmentY.Top;
            brush.Drawing = new GeometryDrawing(Brushes.White, null, group);

            PanoramaInspectorFullView.OpacityMask = brush;
        }

        private void PanoramaInspectorViewLoaded(object sender, System.Windows.RoutedEventArgs args)
        {
            ViewModel = (IPanoramaInspectorViewModel)DataContext;
            // Resizing moves the window's relative position, so the mask is rebuilt on each size
            // change.
            SizeChanged += (s, e) => UpdateOpacityMask();
            UpdateOpacityMask();
        }

        #region Mouse control

        /// <summary>
        /// For spline depth dragging
        /// </summary>
        private void ViewportMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click moves the focus point to the click position instead of starting a
            // depth drag.
            if (e.ClickCount > 1)
            {
                ViewModel.FocusPointInCanvas = e.GetPosition(Main);
            }
            else
            {
                CaptureMouse();
                _lastMousePosition = e.GetPosition(Main);
                _dragged = DragState.VIEWPORT;
            }
            // Marks the click handled, so routed handlers further along do not also process it.
            e.Handled = true;
        }

        /// <summary>
        /// For inspection window dragging
        /// </summary>
        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the window recentres it at the pointer, and a single click starts
            // moving it.
            if (e.ClickCount > 1)
            {
                ViewModel.FocusPointInCanvas = e.GetPosition(Main);
            }
            else
            {
                CaptureMouse();
                _lastMousePosition = e.GetPosition(Main);
                _dragged = DragState.WINDOW;
            }
            e.Handled = true;
        }
        #endregion
    }
}
