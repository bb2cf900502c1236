using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Interactors;
using Point = System.Windows.Point;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model, which can be used to manipulate the FocusPoint.
    /// </summary>
    public class SceneModelFocusPointInteraction : SceneModelLines<Scene2DSlice, Line2D>, IMovable, IHitTestPoint2D
    {
        private readonly bool _isHorizontalAxisInteractionEnabled;
        private readonly bool _isVerticalAxisInteractionEnabled;
        private readonly bool _isEndoModusSliceRotationEnabled;

        private readonly double _focusPointLineCenterOffset;
        private readonly double _focusPointInteractionLineMaxLength;
        private bool _isHighlighted;
        private double _lineThickness;

        private bool _referencePointIsInPatientSpace;
        private SceneModelFocusPointVisibility _visibility;
        private ArgbColor _verticalAxisColor;
        private ArgbColor _horizontalAxisColor;
        private ArgbColor _focusPointHighlightedColor;
        private ArgbColor _focusPointColor;
        private Point3D _position;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="config">The <see cref="SceneModelFocusPointConfig{TScene}"/> object containing the settings for the focus point scene model</param>
        public SceneModelFocusPointInteraction(SceneModelFocusPointConfig<Scene2DSlice> config)
            : base(config)
        {
            // Positions default to patient space, so callers that do not set this get
            // patient-space handling.
            _referencePointIsInPatientSpace = true;

            // The default colour matches the pen colour set below, so the first highlight toggle
            // keeps the look consistent.
            FocusPointColor = new ArgbColor(255, 250, 128, 0);
            FocusPointHighlightedColor = new ArgbColor(255, 250, 180, 0);

            LineRenderMode = LineRenderMode.LineList;
            _isHighlighted = false;

            _lineThickness = config.LineThickness;
            // Dashed pen in the default focus colour. Only its colour is swapped on highlight;
            // dash style and thickness carry over.
            LinePen = new Pen(new ArgbColor(255, 250, 128, 0), DashStyles.Dash, config.LineThickness);

            _isHorizontalAxisInteractionEnabled = config.IsHorizontalAxisInteractionEnabled;
            _isVerticalAxisInteractionEnabled = config.IsVerticalAxisInteractionEnabled;
            _isEndoModusSliceRotationEnabled = config.IsEndoModusSliceRotationEnabled;

            _focusPointLineCenterOffset = config.FocusPointLineCenterOffset;
            _focusPointInteractionLineMaxLength = config.FocusPointInteractionLineMaxLength;
        }

        /// <summary>
        /// Visibility
        /// </summary>
        public SceneModelFocusPointVisibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
            }
        }

        /// <summary>
        /// IsHighlighted
        /// </summary>
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                // The pen is rebuilt from the current dash style and thickness. A later change to
                // either colour property only shows after IsHighlighted is set again.
                LinePen = _isHighlighted
                    ? new Pen(FocusPointHighlightedColor, LinePen.DashStyle, LinePen.Thickness)
                    : new Pen(FocusPointColor, LinePen.DashStyle, LinePen.Thickness);                
            }
        }

        /// <summary>
        /// VerticalAxisColor
        /// </summary>
        public ArgbColor VerticalAxisColor
        {
            get { return _verticalAxisColor; }
            set
            {
                _verticalAxisColor = value;
            }
        }

        /// <summary>
        /// HorizontalAxisColor
        /// </summary>
        public ArgbColor HorizontalAxisColor
        {
            get { return _horizontalAxisColor; }
            set
            {
                _horizontalAxisColor = value;
            }
        }

        /// <summary>
        /// FocusPointHighlightedColor
        /// </summary>
        public ArgbColor FocusPointHighlightedColor
        {
            get { return _focusPointHighlightedColor; }
            set
            {
                _focusPointHighlightedColor = value;
            }
        }

        /// <summary>
        /// FocusPointColor
        /// </summary>
        public ArgbColor FocusPointColor
        {
            get { return _focusPointColor; } 
            set
            {
                _focusPointColor = value;
            }
        }

        /// <summary>
        /// LineThickness
        /// </summary>
        public double LineThickness
        {
            get { return _lineThickness; }

            set
            {
                _lineThickness = value;
                // Keeps the pen's current colour, so a thickness change does not drop the
                // highlight colour.
                LinePen = new Pen(LinePen.Color, LinePen.DashStyle, _lineThickness);
            }
        }

        /// <summary>
        /// Gets the reference point, which is used for all calculations (rendering, changing position). Focus point position is used
        /// </summary>
        public Point3D ReferencePoint => Position;

        /// <summary>
        /// Defines whether the <see cref="ReferencePoint"/> is in patient space.
        /// </summary>
        public bool ReferencePointIsInPatientSpace
        {
            get { return _referencePointIsInPatientSpace; }
            set
            {
                _referencePointIsInPatientSpace = value;
            }
        }

        /// <summary>
        /// Position of focus point
        /// </summary>
        public Point3D Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// Indicates that the lines will be rendered seperately.
        /// </summary>
        /// <returns></returns>
        public override bool RenderLinesSeparate()
        {
            // Only endo-mode slice rotation asks for the lines to be rendered separately.
            return _isEndoModusSliceRotationEnabled;
        }

        /// <summary>
        /// Gets the horizontal lines of the <see cref="SceneModelFocusPointInteraction"/>
        /// </summary>
        /// <returns><see cref="Line2D"/>s of the horizontal lines</returns>
        public Line2D[] GetHorizontalLines()
        {
            // Nothing is drawn and nothing can be grabbed while the focus point is hidden.
            if (Visibility == SceneModelFocusPointVisibility.None)
            {
                return new Line2D[0];
            }

            // These are two stubs in framebuffer coordinates, each running inward from one edge at
            // the focus point's height. With width 512 and max length 40, they span 0→40 and
            // 512→472. Start is always the edge point.
            var p = Scene.ProjectionToFramebuffer(Position);
            return new[]
                {
                    new Line2D { Start = new Point(0, p.Y), End = new Point(_focusPointInteractionLineMaxLength, p.Y) },
                    new Line2D { Start = new Point(Scene.RenderDevice.FramebufferDimension.X, p.Y), End = new Point(Scene.RenderDevice.FramebufferDimension.X - _focusPointInteractionLineMaxLength, p.Y) }
                };
        }

        /// <summary>
        /// Gets the vertical lines of the <see cref="SceneModelFocusPointInteraction"/>
        /// </summary>
        /// <returns><see cref="Line2D"/>s of the vertical lines</returns>
        public Line2D[] GetVerticalLines()
        {
            if (Visibility == SceneModelFocusPointVisibility.None)
            {
                return new Line2D[0];
            }

            // These mirror the horizontal stubs, running from the top and bottom edges toward the
            // focus point's column.
            var p = Scene.ProjectionToFramebuffer(Position);
            return new[]
                {
                    new Line2D { Start = new Point(p.X, 0), End = new Point(p.X, _focusPointInteractionLineMaxLength) },
                    new Line2D { Start = new Point(p.X, Scene.RenderDevice.FramebufferDimension.Y), End = new Point(p.X, Scene.RenderDevice.FramebufferDimension.Y - _focusPointInteractionLineMaxLength) }
                };
        }

        /// <summary>
        /// Hit test method
        /// </summary>
        /// <param name="point">Any point in 2D space</param>
        /// <param name="tolerance">Maximum tolerance to focus point center</param>
        /// <returns><c>true</c> if provided point is near to focus point</returns>
        public bool HitTest(Point point, double tolerance)
        {
            // Uses canvas coordinates, unlike the axis stubs, which use framebuffer coordinates.
            // Callers must pass a canvas point. A distance exactly equal to tolerance is a miss.
            var projectedPointFocus = Scene.ProjectionToCanvas(Position);
            var vector = point - projectedPointFocus;
            return vector.Length < tolerance;
        }

        /// <summary>
        /// Indicates whether focus point can be moved to location.
        /// <see cref="IMovable.CanMoveTo(Point3D)"/>
        /// </summary>
        /// <param name="targetPoint">Location</param>
        /// <returns><c>true</c> it it is possible to move focus point to location; otherwise <c>false</c></returns>
        public bool CanMoveTo(Point3D targetPoint)
        {
            // Every target is accepted.
            return true;
        }

        /// <summary>
        /// Moves focus point to location <see cref="IMovable.MoveTo(Point3D)"/>
        /// </summary>
        /// <param name="targetPoint">Location</param>
        public virtual void MoveTo(Point3D targetPoint)
        {
            // The focus point is moved by repositioning the scene, not by writing Position
            // directly.
            Scene.ChangePosition(targetPoint);
        }

        /// <summary>
        /// Gets the lines of the <see cref="SceneModelFocusPointInteraction"/>
        /// </summary>
        /// <returns>Lines of the horizontal and vertical axes <see cref="Line2D"/></returns>
        public override Line2D[] GetLines()
        {
            if (Visibility == SceneModelFocusPointVisibility.None)
            {
                return new Line2D[0];
            }

            var lines = new System.Collections.Generic.List<Line2D>();

            // Only enabled axes contribute stubs, in order: horizontal pair, then vertical pair.
            // The result has 0, 2 or 4 lines.
            if (_isHorizontalAxisInteractionEnabled)
            {
                var horizontalLines = GetHorizontalLines();
                // Indexing is valid because visibility was checked above, and a visible call
                // always returns exactly two lines.
                lines.Add(horizontalLines[0]);
                lines.Add(horizontalLines[1]);
            }
            if (_isVerticalAxisInteractionEnabled)
            {
                var verticalLines = GetVerticalLines();
                lines.Add(verticalLines[0]);
                lines.Add(verticalLines[1]);
            }

            return lines.ToArray();
        }

        /// <summary>
        /// Move focus point by moving the scene by given values
        /// </summary>
        /// <param name="deltaX">Delta of X coordinate</param>
        /// <param name="deltaY">Delta of Y coordinate</param>
        /// <param name="interactionState">Whether the interaction will be submitted by the action.</param>
        public void Move(double deltaX, double deltaY, InteractionStateEnum interactionState)
        {
            // Z is zero, so the move stays in the slice plane.
            Scene.RoiPositionDeltaFunction(new Vector3D(deltaX, deltaY, 0), interactionState);
        }

        /// <summary>
        /// Gets the horizontal line of the <see cref="SceneModelFocusPointInteraction"/>
        /// </summary>
        /// <returns><see cref="Line2D">Lines</see> of horizontal axis </returns>
        public override Line2D[] GetHorizontalLine(out ArgbColor horizontalColor)
        {
            // Each axis carries its own colour, separate from the highlight colour of the pen.
            horizontalColor = HorizontalAxisColor;
            return GetHorizontalLines();
        }

        /// <summary>
        /// Gets the vertical line of the <see cref="SceneModelFocusPointInteraction"/>
        /// </summary>
        /// <returns><see cref="Line2D">Line</see> of vertical axis </returns>
        public override Line2D[] GetVerticalLine(out ArgbColor verticalColor)
        {
            verticalColor = VerticalAxisColor;

            return GetVerticalLines();
        }

        /// <summary>
        /// Is called when scene model is activated
        /// </summary>
        protected override void OnActivate()
        {
            // The interaction zone is passed as a method rather than a rectangle. It is evaluated
            // per use, so it follows the focus point and the visibility at that moment.
            this.AddInteractor(new InteractorFocusPoint(Priorities.Interactors[GetType()], this, FocusPointInteractionZone));

            if (_isHorizontalAxisInteractionEnabled)
            {
                // Endo mode swaps the rotator type for that axis. The grab length stays the same
                // as the drawn stub length, so the drag area matches what is shown.
                if (_isEndoModusSliceRotationEnabled)
                {
                    AddInteractor(new InteractorEndoSliceRotator(Priorities.Interactors[GetType()], this, RotationAxis.Horizontal, _focusPointInteractionLineMaxLength));
                }
                else
                {
                    AddInteractor(new InteractorSliceRotator(Priorities.Interactors[GetType()], this, RotationAxis.Horizontal, _focusPointInteractionLineMaxLength));
                }
            }
            if (_isVerticalAxisInteractionEnabled)
            {
                if (_isEndoModusSliceRotationEnabled)
                {
                    AddInteractor(new InteractorEndoSliceRotator(Priorities.Interactors[GetType()], this, RotationAxis.Vertical, _focusPointInteractionLineMaxLength));
                }
                else
                {
                    AddInteractor(new InteractorSliceRotator(Priorities.Interactors[GetType()], this, RotationAxis.Vertical, _focusPointInteractionLineMaxLength));
                }
            }

            // The renderer is added after the interactors. All interactors share the priority
            // registered for this model type.
            AddRenderer(new RendererLinesGeneric<Line2D>(Priorities.Renderers[GetType()], this));
        }

        private Rect FocusPointInteractionZone()
        {
            // At Small visibility the focus point is still drawn but cannot be grabbed at its
            // centre. The axis rotators still work.
            if (Visibility == SceneModelFocusPointVisibility.None || Visibility == SceneModelFocusPointVisibility.Small)
            {
                return Rect.Empty;
            }

            var p = Scene.ProjectionToCanvas(Position);
            // This is a square of side 2 × offset centred on the projected point. With offset 10
            // at (100, 50), the rect is (90, 40, 20, 20).
            return new Rect(p.X - _focusPointLineCenterOffset, p.Y - _focusPointLineCenterOffset, _focusPointLineCenterOffset * 2.0, _focusPointLineCenterOffset * 2.0);
        }
    }
}
