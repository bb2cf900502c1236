/*
 * Draws an oriented rectangle in a scene and lets the user edit it. Child models are built from
 * the rectangle context: one point per control point, a rotation handle and an outline line. An
 * InteractorRectangle is registered on activation. If the context has no rectangle yet,
 * InitRectangle creates one at a clicked position and only then builds the children. Each
 * rendering pass copies visibility and pens onto the children. Corner cursors are picked from the
 * rectangle's rotation, snapped to 45-degree steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Context;
using Evvovik.Quatato.Domain.Core;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Cursors;
using Evvovik.Quatato.Visualization.Interactors;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Evvovik.Quatato.Visualization.SceneModels {
    public partial class SceneModelRectangle<TContext, TScene, TInteractor> : SceneModelInteractive<TScene>, IRectangleInteractor, IMovable, IHitTestPoint2D
        where TContext : RectangleContext
        where TScene : Scene
        where TInteractor : InteractorRectangle {
        private SceneModelLine _line;
        private LineRenderMode _lineRenderMode;
        private Pen _linePen;
        private SceneModelPoint _rotationPoint;
        /// <summary>
        /// Readonly so the same list is emptied and refilled on every rebuild of the graphics.
        /// </summary>
        private readonly List<SceneModelPoint> _cornerPoints = new List<SceneModelPoint>();
        /// <summary>
        /// Kept so OnBeginRendering can recognise this corner and keep it hidden and inactive.
        /// </summary>
        private SceneModelPoint _upperRightCornerPoint;
        private Pen _controlPointPen;
        private bool _sceneModelIsInPatientSpace;

        protected TInteractor Interactor { get; set; }

        private SceneModelLine Line {
            get => _line;
            set => _line = value;
        }

        public LineRenderMode LineRenderMode {
            get => _lineRenderMode;
            set => _lineRenderMode = value;
        }

        public Pen LinePen {
            get => _linePen;
            set => _linePen = value;
        }

        private SceneModelPoint RotationPoint {
            get => _rotationPoint;
            set => _rotationPoint = value;
        }

        private List<SceneModelPoint> CornerPoints {
            get => _cornerPoints;
        }

        public Pen ControlPointPen {
            get => _controlPointPen;
            set => _controlPointPen = value;
        }

        protected virtual bool SceneModelIsInPatientSpace {
            get => _sceneModelIsInPatientSpace;
            set => _sceneModelIsInPatientSpace = value;
        }

        /// <summary>
        /// Combined with IsVisible in OnBeginRendering, so clearing either one hides the outline
        /// and every handle.
        /// </summary>
        protected bool IsVisibleRectangleOnly { get; set; } = true;

        /// <summary>
        /// Graphics are built here only when the context already holds a rectangle; otherwise they
        /// wait for IRectangleInteractor.InitRectangle.
        /// </summary>
        public SceneModelRectangle(SceneModelConfig<TScene> config, TContext context) : base(config) {
            DirX = new Vector3D(1, 0, 0);
            DirY = new Vector3D(0, 1, 0);
            DirZ = new Vector3D(0, 0, 1);
            Context = context ?? throw new ArgumentNullException(nameof(context));
            ConfigFactory = new SceneModelConfigFactory<Scene>(Scene);
            IsComplete = context.RectangleIsInitialized;
            EnableInteracting = true;
            IsVisible = true;
            LineRenderMode = LineRenderMode.Patient;
            if (IsComplete)
                InitRectangleGraphics();
        }

        /// <summary>
        /// Measures U against an X-axis vector that shares U's Z component, using DirZ as the
        /// reference axis.
        /// </summary>
        protected double CalcRectangleRotationAngle(){
            Vector3D U = Context.Rectangle.U;
            return QuatatoMath.CalculateAngleBetweenVectors(U, new Vector3D(1, 0, U.Z), DirZ);
        }

        /// <summary>
        /// For the upper-left and lower-right corners. When IsAngleInRange yields a value, that
        /// value replaces the angle and one of four resize cursors is picked; otherwise the cursor
        /// is Arrow. Angles 180 degrees apart share a cursor because a resize arrow points both
        /// ways, e.g. a snapped 0 or 180 gives SizeNWSE.
        /// </summary>
        private Cursor EstimateLeftUpperRightLowerCursor() {
            double angle = CalcRectangleRotationAngle();
            double? angleRange = QuatatoMath.IsAngleInRange(angle, 45, new double[] { 0, 45, 90, 135, 180, 225, 270, 315 });
            if (angleRange is { } range) {
                angle = range;

                if (angle == 0 || angle == 180) {
                    return System.Windows.Input.Cursors.SizeNWSE;
                }
                
                if ( angle == 45 || angle == 225) {
                    return System.Windows.Input.Cursors.SizeNS;
                }
                
                if (angle == 90 || angle == 270) {
                    return System.Windows.Input.Cursors.SizeNESW;
                }
                
                if ( angle == 135 || angle == 315) {
                    return System.Windows.Input.Cursors.SizeWE;
                }
            }
            
            return System.Windows.Input.Cursors.Arrow;
        }
        
        /// <summary>
        /// Same table as the other corner pair, but shifted by one step, so at every snapped angle
        /// these corners get the perpendicular cursor. For example, a snapped 0 gives SizeNESW here
        /// where the other pair gets SizeNWSE.
        /// </summary>
        private Cursor EstimateRightUpperLeftLowerCursor() {
            double angle = CalcRectangleRotationAngle();
            double? angleRange = QuatatoMath.IsAngleInRange(angle, 45, new double[] { 0, 45, 90, 135, 180, 225, 270, 315 });
            if (angleRange is { } range) {
                angle = range;

                if ( angle == 0 || angle == 180) {
                    return System.Windows.Input.Cursors.SizeNESW;
                }
                
                if ( angle == 45 || angle == 225) {
                    return System.Windows.Input.Cursors.SizeWE;
                }
                
                if (angle == 90 || angle == 270) {
                    return System.Windows.Input.Cursors.SizeNWSE;
                }
                
                if ( angle == 135 || angle == 315) {
                    return System.Windows.Input.Cursors.SizeNS;
                }
            }
            
            return System.Windows.Input.Cursors.Arrow;
        }
        

        /// <summary>
        /// Can run more than once, so it disposes the previous corners, rotation point and line
        /// before replacing them.
        /// </summary>
        private void InitRectangleGraphics() {
            
            SceneModelConfig<Scene> lineConfig;
            InteractorMouseConfig mouseConfig;
            // Only the InteractorPriority of this first config is kept for the line. Its renderer
            // priority comes from a later GetNext call.
            lineConfig = ConfigFactory.GetNext();

            while (CornerPoints.Count > 0) {
                CornerPoints[0].Dispose();
                CornerPoints.RemoveAt(0);
            }

            // Cursors are assigned as method groups, so they are worked out at hover or drag time
            // from the rectangle's current rotation.
            foreach (ControlPoint controlPoint in Context) {
                RectangleCorner corner = Context.GetCorner(controlPoint);
                mouseConfig = new InteractorMouseConfig{ ButtonType = MouseButtonType.Middle };
                if (corner == RectangleCorner.UpperLeft || corner == RectangleCorner.LowerRight) {
                    mouseConfig.HoverCursor = mouseConfig.StartCursor = mouseConfig.MoveCursor = EstimateLeftUpperRightLowerCursor;
                }
                else {
                    mouseConfig.HoverCursor = mouseConfig.StartCursor = mouseConfig.MoveCursor = EstimateRightUpperLeftLowerCursor;
                }
                SceneModelPoint cornerPoint = new SceneModelPoint(
                    ConfigFactory.GetNext(),
                    controlPoint,
                    CanMoveTo,
                    this,
                    mouseConfig) {
                    ReferencePointIsInPatientSpace = false,
                };
                CornerPoints.Add(cornerPoint);
                // The upper-right corner is created but kept hidden and not interactive. The other
                // corners follow this model's EnableInteracting.
                if (corner == RectangleCorner.UpperRight) {
                    _upperRightCornerPoint = cornerPoint;
                    cornerPoint.IsVisible = false;
                    cornerPoint.EnableInteracting = false;
                }
                else {
                    cornerPoint.IsVisible = true;
                    cornerPoint.EnableInteracting = EnableInteracting;
                }
                cornerPoint.ControlRenderMode = ControlPointRenderModeEnum.DotCircle;
            }

            var rotationMouseConfig = new InteractorMouseConfig{ ButtonType = MouseButtonType.Middle };
            rotationMouseConfig.HoverCursor = () => CustomCursors.Rotate2D;
            rotationMouseConfig.StartCursor = () => CustomCursors.Rotate2D;
            rotationMouseConfig.MoveCursor = () => CustomCursors.Rotate2D;

            if ( RotationPoint != null ) {
                RotationPoint.Dispose();
            }

            // Unlike the corners, the rotation handle gets null where the corners pass this model.
            RotationPoint = new SceneModelPoint(ConfigFactory.GetNext(), Context.RotationControlPoint, CanMoveTo, null, rotationMouseConfig) {
                ReferencePointIsInPatientSpace = false,
                ControlRenderMode = ControlPointRenderModeEnum.Dot,
                EnableInteracting = true,
                IsVisible = true
            };

            lineConfig = new SceneModelConfig<Scene>(Scene, ConfigFactory.GetNext().RendererPriority, lineConfig.InteractorPriority);

            if (Line != null) {
                Line.Dispose();
            }

            // Point coordinates are flagged as not in patient space, matching the corner and
            // rotation points.
            Line = new SceneModelLine(lineConfig, Context, this){ PointListIsInPatientSpace = false };
            Line.LineRenderMode = LineRenderMode;
            Line.EnableInteracting = EnableInteracting;
            Line.IsSelected = IsSelected;
        }

        protected bool IsComplete { get; private set; }

        bool IRectangleInteractor.IsComplete => IsComplete;

        /// <summary>
        /// Does nothing once complete. The order matters: the context must hold the rectangle
        /// before InitRectangleGraphics enumerates its control points, and the children must exist
        /// before OnActivate activates them. IsComplete is set last, so rendering starts only after
        /// all of this.
        /// </summary>
        void IRectangleInteractor.InitRectangle(Point3D positionInPatientCoords) {
            if (IsComplete)
            {
                return;
            }
            // The start rectangle has unit-length edges, with U along +X and V along -Y.
            Context.InitOrUpdateRectangle(
                new OrientedRectangle {
                    P = positionInPatientCoords,
                    U = new Vector3D(1, 0, 0), 
                    V = new Vector3D(0, -1, 0) },
                RectangleMessageBehavior.SendMessageAndChangedFlag
            );
            SetSelected();
            InitRectangleGraphics();
            OnActivate();
            IsComplete = true;
        }

        /// <summary>
        /// P, P+U and P+V are three corners that fix the rectangle's plane. The rectangle counts as
        /// on the plane only if each is within 3 units of it, in either direction.
        /// </summary>
        public bool IsModelVisibleOnPlane(Point3D planePosition, Vector3D planeNormal) {
            OrientedRectangle orientedRectangle = Context.OriginalRectangleWorld;
            return Math.Abs(DistanceComputation.PointPlane3D(orientedRectangle.P, planePosition, planeNormal)) <= 3
                   && Math.Abs(DistanceComputation.PointPlane3D(orientedRectangle.P + orientedRectangle.U, planePosition, planeNormal)) <= 3
                   && Math.Abs(DistanceComputation.PointPlane3D(orientedRectangle.P + orientedRectangle.V, planePosition, planeNormal)) <= 3;
        }

        bool IMovable.ReferencePointIsInPatientSpace => SceneModelIsInPatientSpace;

        /// <summary>
        /// Same anchor that HitTest measures from: the projected rectangle origin minus
        /// Context.Anchor.
        /// </summary>
        Point3D IMovable.ReferencePoint => Scene.PatientToProjection(Context.Rectangle.P) - Context.Anchor;

        /// <summary>
        /// Returns a lazy delegate, so each call reprojects the context's current points to canvas
        /// coordinates.
        /// </summary>
        Func<IEnumerable<System.Windows.Point>> IRectangleInteractor.RectangleCorners => () => Context.Points.Select(corner => Scene.ProjectionToCanvas(corner));

        /// <summary>
        /// Accepts every target, so IMovable moves and the child points are never restricted.
        /// </summary>
        public bool CanMoveTo(Point3D targetPoint) => true;

        bool IMovable.CanMoveTo(Point3D targetPoint) => CanMoveTo(targetPoint);

        /// <summary>
        /// Writes straight to the context; the children pick up the new geometry through it.
        /// </summary>
        void IMovable.MoveTo(Point3D targetPoint) {
            Context.Position = targetPoint;
        }

        /// <summary>
        /// Takes the canvas point into projection space and finds its scalar projections ux and vy
        /// on the U and V axes from the anchor. It hits when 0 &lt; ux &lt;= |U| and 0 &lt; vy
        /// &lt;= |V|. Example: |U|=10, |V|=8, ux=4, vy=12 gives false because vy exceeds 8.
        /// </summary>
        public virtual bool HitTest(System.Windows.Point point, double tolerance)
        {
            if (!IsVisible)
            {
                return false;
            }

            // An empty corner list means the graphics were never built, so the rectangle is
            // treated as absent.
            if (CornerPoints.Count == 0)
            {
                return false;
            }
            
            Point3D positionInProjection = Scene.CanvasPixelToProjection(point);
            OrientedRectangle rectangle = Context.Rectangle;
            Point3D anchor = Scene.PatientToProjection(Context.Rectangle.P) - Context.Anchor;
            double ux = Vector3D.DotProduct(positionInProjection - anchor, rectangle.U) / rectangle.U.Length;
            double vy = Vector3D.DotProduct(positionInProjection - anchor, rectangle.V) / rectangle.V.Length;
            // Written as a negated comparison, so a NaN from a zero-length axis (0/0) also counts
            // as a miss.
            if (!(ux > 0))
            {
                return false;
            }
            if (!(rectangle.U.Length >= ux))
            {
                return false;
            }
            if (!(vy > 0))
            {
                return false;
            }
            return vy <= rectangle.V.Length;
        }

        /// <summary>
        /// Numbers quadrants clockwise from the projected anchor: X&gt;=0,Y&gt;=0 gives 1;
        /// X&gt;=0,Y&lt;0 gives 2; both negative gives 3; X&lt;0,Y&gt;=0 gives 4. Zero coordinates
        /// fall on the non-negative side, e.g. (-2, 5) gives 4.
        /// </summary>
        public int CalcViewportQuadrantOfAnchor() {
            Point3D anchor = Scene.PatientToProjection(Context.Rectangle.P + Context.Anchor);
            if (anchor.X >= 0 && anchor.Y >= 0) return 1;
            if (anchor.X >= 0 && anchor.Y < 0) return 2;
            if (anchor.X < 0 && anchor.Y < 0) return 3;
            return 4;
        }

        /// <summary>
        /// Only a Scene2D gives a size; any other scene returns Size.Empty.
        /// </summary>
        public Size CalcRectangleDimensionsInPixel() {
            if (Scene is Scene2D scene2D) {
                Point3D bottomRight = Scene.PatientToProjection(scene2D.ViewRectangle.P + scene2D.ViewRectangle.V);

                // Starts at the projected P+V corner of the view rectangle, steps X by |U| and Y
                // by -|V|, and takes the framebuffer X and Y of those points as width and height.
                Point targetDelta = Scene.ProjectionToFramebuffer(new Point3D(bottomRight.X + Context.Rectangle.U.Length, 0, 0));
                double width = targetDelta.X;

                targetDelta = Scene.ProjectionToFramebuffer(new Point3D(0, bottomRight.Y - Context.Rectangle.V.Length, 0));
                double height = targetDelta.Y;
                return new Size(width, height);
            }
            return Size.Empty;
        }

        /// <summary>
        /// Children are activated only if they exist, since this can run before
        /// InitRectangleGraphics.
        /// </summary>
        protected override void OnActivate() {
            
            if (Line != null)
                Line.Activate();
            if (_rotationPoint != null)
                _rotationPoint.Activate();
            foreach (SceneModelPoint corner in CornerPoints)
                corner.Activate();
            // Created once, at priority 10000. The cast through object succeeds only when
            // TInteractor is InteractorRectangle itself.
            if (Interactor == null)
            {
                Interactor = (TInteractor)(object)new InteractorRectangle(new PriorityInfo(10000), Scene, this);
            }
            // The Contains check keeps repeated activation from registering the interactor twice.
            if (!m_Interactors.Contains(Interactor))
            {
                AddInteractor(Interactor);
            }
        }

        protected override void OnBeginRendering(object sender, EventArgs eventArgs) {
            // Line and RotationPoint are still null before the rectangle is initialised, so
            // rendering is skipped entirely.
            if (!IsComplete)
            {
                return;
            }
            base.OnBeginRendering(sender, eventArgs);

            // Visible only when both IsVisible and IsVisibleRectangleOnly are true.
            var visibilityRectanglePolicy = IsVisible;
            visibilityRectanglePolicy &= IsVisibleRectangleOnly;

            Line.IsVisible = visibilityRectanglePolicy;
            // Pens are copied every frame, so a new LinePen or ControlPointPen shows on the next
            // frame.
            Line.LinePen = LinePen;

            // Each frame this reactivates and shows every corner except the upper-right one,
            // which stays hidden as at creation.
            foreach(SceneModelPoint corner in CornerPoints)
            {
                if (corner == _upperRightCornerPoint)
                {
                    corner.Deactivate();
                    corner.IsVisible = false;
                    continue;
                }
                if (visibilityRectanglePolicy)
                {
                    corner.Pen = ControlPointPen;
                    corner.Activate();
                }
                else
                {
                    corner.Deactivate();
                }
                corner.IsVisible = visibilityRectanglePolicy;
            }

            // The rotation handle follows the same policy as the visible corners.
            if (visibilityRectanglePolicy)
            {
                RotationPoint.Pen = ControlPointPen;
                RotationPoint.Activate();
            }
            else
            {
                RotationPoint.Deactivate();
            }
            RotationPoint.IsVisible = visibilityRectanglePolicy;
        }

        /// <summary>
        /// Deactivates the base model first, then every child that exists.
        /// </summary>
        protected override void OnDeactivate() {
            base.OnDeactivate();
            if (Line != null)
                Line.Deactivate();
            if (_rotationPoint != null)
                _rotationPoint.Deactivate();

            foreach (SceneModelPoint corner in CornerPoints)
                corner.Deactivate();
        }
    }
}
