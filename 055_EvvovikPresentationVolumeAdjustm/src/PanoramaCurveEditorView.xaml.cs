namespace Evvovik.Presentation.VolumeAdjustment 
{
    using System.ComponentModel;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Contracts;
    using Tools;
    using VelnoLin.Presentation.Common.Spline;
    using VelnoLin.Presentation.Model.Extensions;
    using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions.Debugging;
    using Evvovik.Quatato.Utilities;

    /// <summary>
    ///     Interaction logic for PanoramaCurveEditorView.xaml
    /// </summary>
    public partial class PanoramaCurveEditorView : IPanoramaCurveEditorView
    {
        /// <summary>
        ///     Last coordinate of Mouse Click
        /// </summary>
        private Point _startPointMouse;

        /// <summary>
        ///     ViewModel of PanoramaCurveEditor
        /// </summary>
        private IPanoramaCurveEditorViewModel _viewModel;

        /// <summary>
        /// Set in Init after loading and null before that.
        /// </summary>
        private MediaFrameViewBase _viewportScene;

        /// <summary>
        ///     Last movement of Slider in Curve
        /// </summary>
        private Vector _lastTranslationXY;

        /// <summary>
        ///     ControlPoint, on witch the User made a movement
        /// </summary>
        private ControlPointViewModel _controlPointToMove;

        /// <summary>
        ///     Last movement of Slider in Curve
        /// </summary>
        private Vector _currentControlPointToMoveTransformation;

        /// <summary>
        ///     Do we want so move to ControlPoints or only one ControlPoint
        /// </summary>
        private IControlPointViewModel _oppositeControlPointToMove;

        /// <summary>
        ///     Last movement of Slider in Curve
        /// </summary>
        private Vector _oppositeControlPointToMoveTransformation;

        /// <summary>
        ///     CurveCenter
        /// </summary>
        private Point _panCurveCenter;

        /// <summary>
        /// Half the BoundingGrid size. TranslationXY includes this offset, so the curve matrices
        /// subtract it again.
        /// </summary>
        private Vector _transformationCenteredOrigin;
        #region Const

        /// <summary>
        ///     Evil constant needed for a design issue with the PanEditor
        /// </summary>
        private const double SPLINE_CANVAS_MARGIN = 2000d;
        #endregion
        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="PanoramaCurveEditorView" /> class.
        /// </summary>
        public PanoramaCurveEditorView()
        {
            /* Boilerplate for the view. */
            InitializeComponent();
            slineContainingGrid.SizeChanged += OnSlineContainingGridSizeChanged;
            // The two margins cancel. The grid reaches 2000 past every edge of BoundingGrid, and
            // the canvas origin lands back on BoundingGrid's top-left corner. PanCurveCenter
            // carries the same 2000 offset.
            splineCanvas.Margin = new Thickness(SPLINE_CANVAS_MARGIN, SPLINE_CANVAS_MARGIN, 0, 0);
            slineContainingGrid.Margin = new Thickness(-SPLINE_CANVAS_MARGIN);
            // Setting ViewModel assigns the same object to DataContext again, which raises no
            // further change, so this does not recurse.
            this.DataContextChanged += (sender, args) => ViewModel = args.NewValue as IPanoramaCurveEditorViewModel;

            /* Keep range centered when resizing. */
            BoundingGrid.SizeChanged += (sender, args) => TransformationCenteredOrigin = new Vector(BoundingGrid.ActualWidth / 2, BoundingGrid.ActualHeight / 2);

            if (!DesignTime.IsInDesignMode)
                this.RegisterForDebug(string.Empty, true);

            // WORKAROUND: we set viewModel.XXX.WorldToFrame and viewModel.XXX.FrameToWorld with a delay to be sure that all the rendering is
            // done, specifically the GLHeadRenderer in the panoramaView; otherwise we can sometimes reference a non rendered object 
            // subsequently violating its assertion.
            this.Loaded += OnLoaded;
        }
        #endregion
        #region Events

        /// <summary>
        ///     Is called, when a Property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Properties

        /// <summary>
        ///     Center of editor
        /// </summary>
        public Vector TransformationCenteredOrigin
        {
            get => _transformationCenteredOrigin;
            private set
            {
                if (_transformationCenteredOrigin.AlmostEqual(value, 0.01)) 
                    return;

                _transformationCenteredOrigin = value;
                OnPropertyChanged(nameof(TransformationCenteredOrigin));
            }
        }

        /// <summary>
        ///     We use an IPanoramaCurveEditorViewModel to trigger data update on the panoramaView
        /// </summary>
        public IPanoramaCurveEditorViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                /* ViewModel has to be set especially for the underlying controlls to work, too */
                DataContext = _viewModel;
                CurveRotator.ViewModel = value;

                // Runs on every assignment. Before Init it runs without the WorldToFrame and
                // FrameToWorld delegates.
                _viewModel?.CalculateData();
            }
        }

        /// <summary>
        ///     Set or get the panCurveCenter
        /// </summary>
        public Point PanCurveCenter
        {
            get => _panCurveCenter;
            private set
            {
                if (_panCurveCenter != value)
                {
                    _panCurveCenter = value;
                    OnPropertyChanged(nameof(PanCurveCenter));
                }
            }
        }
        #endregion
        #region Methods


        /// <summary>
        ///     Called when [mouse move].
        /// </summary>
        /// <param name="args">
        ///     The args.
        /// </param>
        protected override void OnMouseMove(MouseEventArgs args)
        {
            base.OnMouseMove(args);

            // Capture is taken only by the two mouse-down handlers, so moves without a drag are
            // ignored.
            if (!IsMouseCaptured) return;

            var mousePoint = args.GetPosition(this);
            // Measured from the drag start, not from the previous move, so each move replaces the
            // last result instead of adding to it.
            var translationVector = (Vector) (mousePoint - _startPointMouse);
            translationVector = CutTranslationVector(translationVector);

            if (translationVector.Length.AlmostEqual(0)) return;

            if (_controlPointToMove != null)
            {
                var translationMatrix = new Matrix
                {
                    OffsetX = translationVector.X,
                    OffsetY = translationVector.Y
                };

                // The mouse delta is in screen space. Rotating by the negative curve rotation
                // turns it into the unrotated space that Transformation uses. E.g. with Rotation
                // 90, a screen move (10, 0) becomes (0, -10).
                translationMatrix.Rotate(-ViewModel.Rotation);
                var movementTarget = new Point(translationMatrix.OffsetX, translationMatrix.OffsetY) +
                                     _currentControlPointToMoveTransformation;
                _controlPointToMove.Transformation = (Vector) movementTarget;
                if (_oppositeControlPointToMove != null)
                {
                    // X is negated and Y kept, so the partner moves as a mirror image across the
                    // vertical axis of the unrotated curve.
                    _oppositeControlPointToMove.Transformation = _oppositeControlPointToMoveTransformation + new Vector(-translationMatrix.OffsetX, translationMatrix.OffsetY);
                }
            }
            else
            {
                // A whole-curve move stays in screen space with no rotation and is added to the
                // translation taken at drag start.
                ViewModel.TranslationXY = translationVector + _lastTranslationXY;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        ///     Called when [mouse left button up].
        /// </summary>
        /// <param name="args">
        ///     The args.
        /// </param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonUp(args);
            // Ends the drag, because OnMouseMove returns early once capture is gone.
            ReleaseMouseCapture();
        }


        /// <summary>
        ///     Create a new transformation matrix for displaying the spline points as curve.
        /// </summary>
        /// <returns>The transformation matrix.</returns>
        private Matrix PrepareCurveTransformationMatrix()
        {
            Matrix curveTransformationMatrix = new Matrix();
            // Removes the canvas margin, so the pivot is in the coordinates of the items' own
            // canvas.
            curveTransformationMatrix.RotateAt(
                ViewModel.Rotation,
                PanCurveCenter.X - SPLINE_CANVAS_MARGIN,
                PanCurveCenter.Y - SPLINE_CANVAS_MARGIN);

            // Uses the translation from drag start, which matches the translation vector, also
            // measured from drag start.
            var translationVector = _lastTranslationXY - TransformationCenteredOrigin;
            curveTransformationMatrix.OffsetX += translationVector.X;
            curveTransformationMatrix.OffsetY += translationVector.Y;
            return curveTransformationMatrix;
        }


        /// <summary>
        ///     Shorten the attempted translation vector for all spline points.
        /// </summary>
        /// <param name="translationVector">The attempted translation vector.</param>
        /// <returns>The shortened translation vector.</returns>
        private Vector CutTranslationVectorForAllPoints(Vector translationVector)
        {
            var translationBounds = ViewModel.CalculateVolumeBoundingBox();
            var transformationMatrix = PrepareCurveTransformationMatrix();

            // To iterate over the spline points we have to retrieve their latest transformation, which is done by the converted transformed position property.
            var allSplinePoints = ViewModel.ControlPoints.Select(x=>x.ConvertedTransformedPosition * transformationMatrix).ToList();
            
            // First of all, check if every single point is moved within bounds.
            if (allSplinePoints.Select(x => x + translationVector).All(translationBounds.Contains))
            {
                // If so, the translation can be done as attempted.
                return translationVector;
            }

            // If not, an attempt to limit the translation on each point so that all of them remain within bounds has to be made.
            var allValidTranslationVectors = BoundingBoxVectorMath.LimitTranslationVectorsToBounds(allSplinePoints, translationVector, translationBounds).ToList();

            //workaround: Select the bigest problem-free vectorlength
            var longestVectorLength = double.MinValue;
            var longestVector = new Vector(0, 0);
            foreach (var vector in allValidTranslationVectors)
            {
                var vectorlen = vector.Length;
                if (longestVectorLength < vectorlen)
                {
                    longestVectorLength = vectorlen;
                    longestVector = vector;
                }
            }
            return longestVector;
        }


        /// <summary>
        ///     Shorten the attempted translation vector for a single spline point.
        /// </summary>
        /// <param name="translationVector">The attempted translation vector.</param>
        /// <returns>The shortened translation vector.</returns>
        private Vector CutTranslationVectorForSinglePoint(Vector translationVector)
        {
            // The bounds are the visible BoundingGrid area, with its origin at 0,0.
            var translationBounds = new Rect(new Size(BoundingGrid.ActualWidth, BoundingGrid.ActualHeight));
            Matrix curveTransformationMatrix = new Matrix();

            curveTransformationMatrix.RotateAt(
                ViewModel.Rotation,
                PanCurveCenter.X - SPLINE_CANVAS_MARGIN,
                PanCurveCenter.Y - SPLINE_CANVAS_MARGIN);

            // Uses the live curve translation, since a single-point drag leaves the curve itself
            // in place.
            var translationVectorLocal = ViewModel.TranslationXY - TransformationCenteredOrigin;
            curveTransformationMatrix.OffsetX += translationVectorLocal.X;
            curveTransformationMatrix.OffsetY += translationVectorLocal.Y;
            // The dragged point's position at drag start, in BoundingGrid coordinates.
            var movementPointTransformed = (_controlPointToMove.InitialPosition + _currentControlPointToMoveTransformation) * curveTransformationMatrix;

            // Each axis is clamped separately, so a point pushed past a corner slides along the
            // edge. E.g. a point at X 95 in a grid 100 wide, moved by 10, is cut to 5. Left and
            // top are checked last and win if the limits conflict.
            if (movementPointTransformed.X + translationVector.X > translationBounds.Right)
            {
                translationVector.X = translationBounds.Right - movementPointTransformed.X;
            }
            if (movementPointTransformed.Y + translationVector.Y > translationBounds.Bottom)
            {
                translationVector.Y = translationBounds.Bottom - movementPointTransformed.Y;
            }
            if (movementPointTransformed.X + translationVector.X < translationBounds.Left)
            {
                translationVector.X = translationBounds.Left - movementPointTransformed.X;
            }
            if (movementPointTransformed.Y + translationVector.Y < translationBounds.Top)
            {
                translationVector.Y = translationBounds.Top - movementPointTransformed.Y;
            }

            return translationVector;
        }


        /// <summary>
        ///     Shorten the attempted translation vector for spline point(s) that are to be moved.
        /// </summary>
        /// <param name="translationVector">The attempted translation vector.</param>
        /// <returns>The shortened translation vector.</returns>
        private Vector CutTranslationVector(Vector translationVector)
        {
            return _controlPointToMove != null ? CutTranslationVectorForSinglePoint(translationVector) : CutTranslationVectorForAllPoints(translationVector);
        }

        /// <summary>
        ///     Is called when slineContainingGrid is updating his size
        /// </summary>
        /// <param name="sender">
        ///     object, witch has changed the size
        /// </param>
        /// <param name="e">
        ///     Information about new size
        /// </param>
        private void OnSlineContainingGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (slineContainingGrid == null || CurveRotator == null) return;

            // Places the rotator 5% below the top and centres it horizontally, using its width at
            // that moment.
            Canvas.SetTop(CurveRotator, slineContainingGrid.ActualHeight * 0.05);
            Canvas.SetLeft(CurveRotator, slineContainingGrid.ActualWidth / 2 - CurveRotator.ActualWidth / 2);
        }


        /// <summary>
        ///     Find a corresponding control point for every control point so that they can be moved together if wanted.
        /// </summary>
        /// <param name="dot">Control point of which the opposite is to be found.</param>
        /// <returns>The opposite control point.</returns>
        private IControlPointViewModel FindOppositeDot(IControlPointViewModel dot)
        {
            var controlPoints = ViewModel.ControlPoints;
            var count = ViewModel.ControlPoints.Count;
            var i = controlPoints.IndexOf(dot);
            // Points pair from both ends by index. E.g. with 7 points, index 1 pairs with 5, and
            // the middle index 3 has no partner. A point not in the list (-1) also has none.
            var px = count / 2;
            if (i != px && i != -1)
            {
                return controlPoints[count - 1 - i];
            }
            return null;
        }


        /// <summary>
        ///     Is called, when something regarding this widget has changed
        /// </summary>
        private void OnViewChanged(object sender, EventArgs e)
        {
            // Projects the world origin into the frame and shifts it by the canvas margin. This
            // runs after every finished render, so pan and zoom keep the centre current.
            PanCurveCenter = (Point) (ViewModel.WorldToFrame(new Point3D(0, 0, 0)) +
                                      new Vector(SPLINE_CANVAS_MARGIN, SPLINE_CANVAS_MARGIN));
        }


        /// <summary>
        ///     Is called, when the user has clicked with the left mouse button on a controlPoint
        /// </summary>
        /// <param name="sender">
        ///     object, sending the event
        /// </param>
        /// <param name="e">
        ///     Informations about mouse position
        /// </param>
        private void ControlPoint_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPointMouse = e.GetPosition(this);
            if (sender is FrameworkElement element)
            {
                _controlPointToMove = element.DataContext as ControlPointViewModel;
                // Snapshot of the point's offset at drag start. Every move adds the clamped delta
                // to it.
                _currentControlPointToMoveTransformation = _controlPointToMove.Transformation;

                Console.WriteLine("PMT: CurrentControlPointToMoveTransformation: " + _currentControlPointToMoveTransformation);

                // An indeterminate toggle (null) counts as off.
                if (mirrorToggle.IsChecked != null && mirrorToggle.IsChecked.Value)
                {
                    _oppositeControlPointToMove = FindOppositeDot(_controlPointToMove);
                    if (_oppositeControlPointToMove != null)
                    {
                        _oppositeControlPointToMoveTransformation = _oppositeControlPointToMove.Transformation;
                    }
                }
                else
                {
                    _oppositeControlPointToMove = null;
                }
            }
            // Captures on this view, so the drag continues when the pointer leaves the small
            // ellipse.
            CaptureMouse();
        }


        /// <summary>
        ///     Is called, when the user has clicked with the left mouse button on a Path
        /// </summary>
        /// <param name="sender">
        ///     object, sending the event
        /// </param>
        /// <param name="e">
        ///     Informations about mouse position
        /// </param>
        private void Path_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPointMouse = e.GetPosition(this);
            _controlPointToMove = null;
            // Snapshot of the curve translation. Moves and clamping are measured against it.
            _lastTranslationXY = ViewModel.TranslationXY;
            CaptureMouse();
        }

        private void HandleResetSelectedPanoramaCurveName(object sender, MouseButtonEventArgs e)
        {
            // The ItemsControl's preview handler runs before the ellipse's one. Any press on a
            // control point clears the selected preset, since the curve no longer matches it.
            if ((e.OriginalSource as FrameworkElement)?.DataContext is IControlPointViewModel &&
                ViewModel != null)
            {
                ViewModel.SelectedPanoramaCurveName = null;
            }
        }

        /// <summary>
        ///     Is called, when widget has been loaded in the window.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A one-shot handler, so Init runs only once even if the view is loaded again.
            this.Loaded -= OnLoaded;

            // Background priority queues Init behind pending layout and render work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Init));
        }

        private void Init()
        {
            _viewportScene = ViewModel.AxialSliceViewModel.GetMediaFrameView<MediaFrameViewBase>(AxialSliceViewModelGrid);

            if (_viewportScene == null)
                throw new OwsElementNotFoundException("ViewportScene not found!");

            ViewModel.WorldToFrame = w =>
            {
                var model = _viewportScene.ViewModel.Model;
                return model.ContentToFrame(model.ProjectionToContent(w));
            };

            ViewModel.FrameToWorld = f =>
            {
                var model = _viewportScene.ViewModel.Model;
                var contentPoint = model.FrameToContent(f);
                // A frame point has no depth, so the content point is given a fixed depth of 0.5.
                return model.ContentToProjection(new Point3D(contentPoint.X, contentPoint.Y, 0.5));
            };

            // Attached only once, because Init runs once.
            _viewportScene.FinishedRendering += OnViewChanged;

            // Recalculates now that the conversion delegates exist.
            ViewModel.CalculateData();
        }
        #endregion
    }
}
