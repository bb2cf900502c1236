/*
 * Lets the user drag a panorama curve drawn over an axial slice viewport. A drag either moves one
 * control point or translates the whole curve. A left-button press on a control point or on the
 * curve path captures the mouse and stores the starting state. OnMouseMove then takes the total
 * offset since the press, clamps it to a bounding box and writes the result to the view model
 * until button-up releases capture. With the mirror toggle checked, the point at the symmetric
 * index moves too, with its horizontal offset negated. Init runs once after loading and connects
 * the view model's world/frame mappings to the viewport scene.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Spline;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Extensions;
using VelnoLin.Presentation.Scenes3D.ViewportScenes;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Debugging;
using Evvovik.Quatato.Utilities;
using Evvovik.Presentation.VolumeAdjustment.Tools;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Interaction logic for PanoramaCurveEditorView.xaml
    /// </summary>
    public partial class PanoramaCurveEditorView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Mouse position at the last press, relative to this control; every move computes its
        /// offset from here rather than from the previous move.
        /// </summary>
        private Point _startPointMouse;
        private PanoramaCurveEditorViewModel _viewModel;
        private MediaFrameViewBase _viewportScene;
        /// <summary>
        /// Curve translation captured when the path was pressed; whole-curve drags add the current
        /// offset to it, so the result never accumulates per move.
        /// </summary>
        private Vector _lastTranslationXY;
        private ControlPointViewModel _controlPointToMove;

        /// <summary>
        /// The dragged point's Transformation at press time, used as the base each move adds its
        /// rotated offset to.
        /// </summary>
        private Vector _currentControlPointToMoveTransformation;

        // for mirroring
        private ControlPointViewModel _oppositeControlPointToMove;

        /// <summary>
        /// The opposite point's Transformation at press time; only assigned when mirroring found an
        /// opposite point.
        /// </summary>
        private Vector _oppositeControlPointToMoveTransformation;

        #region ViewportCenter

        private Point _panCurveCenter;

        private Vector _transformationCenteredOrigin;

        /// <summary>
        /// Half the bounding grid's size, subtracted from the curve translation when mapping points
        /// into grid coordinates.
        /// </summary>
        public Vector TransformationCenteredOrigin
        {
            get { return _transformationCenteredOrigin; }
            private set
            {
                // Changes under 0.01 are ignored, so sub-pixel size jitter raises no
                // PropertyChanged.
                if (FloatingPointExtensions.AlmostEqual(_transformationCenteredOrigin, value, 0.01)) return;
                _transformationCenteredOrigin = value; OnPropertyChanged();
            }
        }

        public PanoramaCurveEditorViewModel ViewModel
        {
            get { return this._viewModel; }
            // Also hands the model to the rotator and recalculates at once; the value is
            // dereferenced, so a null would throw here.
            set
            {
                this._viewModel = value;
                CurveRotator.ViewModel = value;
                this._viewModel.CalculateData();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PanoramaCurveEditorView()
        {
            InitializeComponent();
            if (!DesignTime.IsInDesignMode)
            {
                // Debug registration is skipped in the designer.
                this.RegisterForDebug(string.Empty, true);
            }

            this.BoundingGrid.SizeChanged += OnCenterableGridSizeChanged;

            // The containing grid extends 2000 units past its parent on every side, and the canvas
            // is pushed 2000 right and down inside it; the ±2000 offsets in PanCurveCenter and the
            // rotation centres follow from these margins.
            this.slineContainingGrid.Margin = new Thickness(-2000);
            this.splineCanvas.Margin = new Thickness(2000, 2000, 00, 00);
            this.slineContainingGrid.SizeChanged += this.OnSlineContainingGridSizeChanged;
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);

            this.Loaded += OnLoaded;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var viewModel = args.NewValue as PanoramaCurveEditorViewModel;
            // Data contexts of any other type, including null, are ignored and the current view
            // model is kept.
            if (viewModel == null)
                return;
            this.ViewModel = viewModel;
        }

        /// <summary>
        ///     Keeps the origin at the center of the bounding grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCenterableGridSizeChanged(object sender, SizeChangedEventArgs args)
        {
            // For example, an 800 by 600 grid gives an origin of (400, 300).
            TransformationCenteredOrigin = new Vector(this.BoundingGrid.ActualWidth / 2, this.BoundingGrid.ActualHeight / 2);
        }

        /// <summary>
        ///     Center of the curve in canvas coordinates
        /// </summary>
        public Point PanCurveCenter
        {
            get { return this._panCurveCenter; }
            private set
            {
                if (this._panCurveCenter == value) return;
                this._panCurveCenter = value; OnPropertyChanged();
            }
        }

        #endregion ViewportCenter

        /// <summary>
        /// Moves the selected control point (and, when mirroring, its opposite point)
        /// or, if no point is selected, the whole curve.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnMouseMove(MouseEventArgs args)
        {
            base.OnMouseMove(args);
            // Only drags that began with one of the press handlers do anything, since those
            // handlers are what capture the mouse.
            if (!this.IsMouseCaptured)
                return;

            Vector translationVector = args.GetPosition(this) - _startPointMouse;
            // The clamped offset is still the total since the press; a zero result leaves
            // positions untouched.
            translationVector = CutTranslationVector(translationVector);
            if (QuatatoFloatingPointExtensions.AlmostEqual(translationVector.Length, 0f))
                return;

            if (this._controlPointToMove != null)
            {
                Matrix transformationMatrix = default(Matrix);
                transformationMatrix.OffsetX = translationVector.X;
                transformationMatrix.OffsetY = translationVector.Y;
                // WPF's Matrix.Rotate uses degrees. Rotating a matrix that holds only an offset
                // rotates that offset, which turns the screen drag into the curve's unrotated
                // frame.
                transformationMatrix.Rotate(-ViewModel.Rotation);

                Point newPosition = new Point(
                    transformationMatrix.OffsetX,
                    transformationMatrix.OffsetY) +
                                    this._currentControlPointToMoveTransformation;

                this._controlPointToMove.Transformation =
                    new Vector(
                        newPosition.X,
                        newPosition.Y);
                if (this._oppositeControlPointToMove != null)
                {
                    // Negating X mirrors the motion across the curve's vertical axis: dragging a
                    // point right by 10 moves its partner left by 10, and both move the same
                    // amount vertically.
                    this._oppositeControlPointToMove.Transformation =
                        this._oppositeControlPointToMoveTransformation + new Vector(
                            -transformationMatrix.OffsetX,
                            +transformationMatrix.OffsetY);
                }

                ViewModel.IsModified = true;
            }
            else
            {
                // No point is selected, so the whole curve moves; the result is absolute, built
                // from the translation stored at press time.
                ViewModel.TranslationXY = translationVector + _lastTranslationXY;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            if (this.IsMouseCaptured)
            {
                // After release, OnMouseMove returns early; the selected point is kept until the
                // next press.
                ReleaseMouseCapture();
            }
            base.OnMouseLeftButtonUp(args);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local means a handler removed after the null check cannot
            // be invoked as null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Matrix PrepareCurveTransformationMatrix()
        {
            var transformationMatrix = new Matrix();
            // Rotates about the curve centre moved back out of the 2000-unit canvas offset, then
            // shifts by the press-time translation relative to the centred origin.
            transformationMatrix.RotateAt(ViewModel.Rotation, PanCurveCenter.X - 2000, PanCurveCenter.Y - 2000);
            Vector transformationChange = this._lastTranslationXY - TransformationCenteredOrigin;
            transformationMatrix.OffsetX += transformationChange.X;
            transformationMatrix.OffsetY += transformationChange.Y;
            return transformationMatrix;
        }

        private Vector CutTranslationVectorForAllPoints(Vector translationVector)
        {
            Rect vBB = ViewModel.CalculateVolumeBoundingBox();
            Matrix transformationMatrix = this.PrepareCurveTransformationMatrix();
            // Current control point positions in grid coordinates, before this drag's offset is
            // applied.
            var ctrlPts = ViewModel.ControlPoints.Select(cp => cp.ConvertedTransformedPosition * transformationMatrix).ToList();
            var translatedPoints = ctrlPts.Select(x => x + translationVector);
            // The offset is accepted unchanged as long as at least one point would stay inside the
            // volume box.
            bool insideBorder = translatedPoints.Any(x => vBB.Contains(x));
            if (insideBorder)
                return translationVector;

            var newVectorForControlPoints = BoundingBoxVectorMath.LimitTranslationVectorsToBounds(ctrlPts, translationVector, vBB).ToList();
            // Starting at double.MinValue means the first limited vector is always taken. From
            // there, the loop keeps the longest one; an empty list gives a zero offset.
            var minLength = double.MinValue;
            Vector allDots = new Vector(0, 0);
            foreach (var newVector in newVectorForControlPoints)
            {
                if (minLength < newVector.Length)
                {
                    minLength = newVector.Length;
                    allDots = newVector;
                }
            }
            return allDots;
        }

        private Vector CutTranslationVectorForSinglePoint(Vector translationVector)
        {
            // The box spans the bounding grid from (0, 0) to its actual size.
            Rect boundingBox = new Rect(new Size(this.BoundingGrid.ActualWidth, this.BoundingGrid.ActualHeight));

            Matrix transformationMatrix = new Matrix();
            transformationMatrix.RotateAt(ViewModel.Rotation, PanCurveCenter.X - 2000, PanCurveCenter.Y - 2000);
            // Unlike the whole-curve case, this uses the view model's current translation, because
            // a point drag leaves the curve translation unchanged.
            Vector transformationChange = ViewModel.TranslationXY - TransformationCenteredOrigin;
            transformationMatrix.OffsetX += transformationChange.X;
            transformationMatrix.OffsetY += transformationChange.Y;
            Point newPosition = (this._controlPointToMove.InitialPosition + this._currentControlPointToMoveTransformation) * transformationMatrix;

            // Each axis is clamped so the point stays within the grid: with a right edge at 400, a
            // point at x 390 and a drag of +30, X becomes 10. The left and top checks run last, so
            // they take priority when a box is narrower than the move.
            if (newPosition.X + translationVector.X > boundingBox.Right)
            {
                translationVector.X = boundingBox.Right - newPosition.X;
            }
            if (newPosition.Y + translationVector.Y > boundingBox.Bottom)
            {
                translationVector.Y = boundingBox.Bottom - newPosition.Y;
            }
            if (newPosition.X + translationVector.X < boundingBox.Left)
            {
                translationVector.X = boundingBox.Left - newPosition.X;
            }
            if (newPosition.Y + translationVector.Y < boundingBox.Top)
            {
                translationVector.Y = boundingBox.Top - newPosition.Y;
            }
            return translationVector;
        }

        private Vector CutTranslationVector(Vector translationVector)
        {
            if (this._controlPointToMove != null)
            {
                return CutTranslationVectorForSinglePoint(translationVector);
            }
            return CutTranslationVectorForAllPoints(translationVector);
        }

        /// <summary>
        ///     Centers the rotator.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSlineContainingGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.slineContainingGrid == null)
                return;
            if (this.CurveRotator == null)
                return;
            // Centres the rotator horizontally and puts it 5% down: a 1000 by 600 grid with a
            // 40-wide rotator gives left 480 and top 30.
            Canvas.SetLeft(this.CurveRotator, this.slineContainingGrid.ActualWidth / 2d - this.CurveRotator.ActualWidth / 2d);
            Canvas.SetTop(this.CurveRotator, this.slineContainingGrid.ActualHeight * 0.05d);
        }

        private ControlPointViewModel FindOppositeDot(ControlPointViewModel dot)
        {
            IList<ControlPointViewModel> controlPoints = ViewModel.ControlPoints;
            int noPoints = ViewModel.ControlPoints.Count;
            // Points mirror by index around the middle: with 7 points, index 1 pairs with 5.
            int mid = noPoints / 2;
            int pos = controlPoints.IndexOf(dot);
            if (pos == -1)
            {
                return null;
            }
            // The middle point has no partner, so it moves alone even when mirroring.
            if (pos == mid) //center
            {
                return null;
            }
            return controlPoints[noPoints - 1 - pos];
        }

        private void OnViewChanged(object sender, EventArgs e)
        {
            // Maps the world origin to frame coordinates and adds the 2000-unit canvas offset.
            this.PanCurveCenter = ViewModel.WorldToFrame.Invoke(new Point3D(0, 0, 0)) + new Vector(2000, 2000);
        }

        private void ControlPoint_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._startPointMouse = e.GetPosition(this);

            var element = sender as FrameworkElement;
            // Without a framework element the mouse is still captured, but the previous selection
            // is kept.
            if (element == null)
            {
                CaptureMouse();
                return;
            }

            this._controlPointToMove = element.DataContext as ControlPointViewModel;

            bool? toggleButtonChecked = this.btnMirrorToggle.IsChecked;
            // IsChecked is a nullable bool, so an indeterminate toggle counts as not mirroring.
            if (toggleButtonChecked == true)
            {
                this._oppositeControlPointToMove = FindOppositeDot(this._controlPointToMove);
                if (this._oppositeControlPointToMove != null)
                {
                    _oppositeControlPointToMoveTransformation =
                        this._oppositeControlPointToMove.Transformation;
                }
            }
            else
            {
                this._oppositeControlPointToMove = null;
            }

            // Capturing the base before CaptureMouse means the first move already has a value to
            // add its offset to.
            this._currentControlPointToMoveTransformation =
                this._controlPointToMove.Transformation;
            Console.WriteLine("PMT: CurrentControlPointToMoveTransformation: " + this._currentControlPointToMoveTransformation);
            CaptureMouse();
        }

        private void Path_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPointMouse = e.GetPosition(this);
            this._controlPointToMove = null;

            CaptureMouse();
            // Storing the current translation lets OnMouseMove and the whole-curve clamp work from
            // the press-time position.
            this._lastTranslationXY = ViewModel.TranslationXY;
        }

        /// <summary>
        ///     Shortcut to reset selected filter's panoramacurve name by clicking on any point
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleResetSelectedPanoramaCurveName(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the element actually hit, so only clicks that land on a control
            // point's element clear the selected curve name.
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
                return;

            ControlPointViewModel cp = element.DataContext as ControlPointViewModel;
            if (cp == null)
                return;

            if (ViewModel == null)
                return;

            ViewModel.SelectedPanoramaCurveName = null;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes initialisation run only on the first load.
            this.Loaded -= OnLoaded;
            // Background priority runs Init after pending layout and rendering work, when the
            // viewport scene can be looked up.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(this.Init));
        }

        private void Init()
        {
            _viewportScene = ViewModel.AxialSliceViewModel.GetMediaFrameView<MediaFrameViewBase>(this.gridAxialSliceViewModel);
            if (_viewportScene == null)
                throw new OwsElementNotFoundException("ViewportScene not found!");
            // From here on, every finished render refreshes PanCurveCenter, which the clamping
            // transforms depend on.
            _viewportScene.FinishedRendering += OnViewChanged;

            // World points go through projection-to-content and then content-to-frame mapping of
            // the scene's model.
            ViewModel.WorldToFrame = w => _viewportScene.ViewModel.Model.ContentToFrame(
                         _viewportScene.ViewModel.Model.ProjectionToContent(w));
            ViewModel.FrameToWorld = f =>
            {
                var model = _viewportScene.ViewModel.Model;
                Point contentPt = model.FrameToContent(f);
                // A frame point carries no depth, so the content point is given z 0.5 before
                // projecting back to world space.
                return model.ContentToProjection(new Point3D(contentPt.X, contentPt.Y, .5));
            };

            // Recalculated again because the mappings used for the curve only exist from this
            // point on.
            ViewModel.CalculateData();
        }
    }
}
