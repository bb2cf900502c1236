/*
 * Shows one control point in a scene and lets the user drag it. The point's position lives only in
 * the IPosition3D passed in; MoveTo writes to it there, and the renderer and interactor read it
 * back on demand. OnActivate builds a circle or square renderer, and also a movable interactor
 * when interacting is enabled. Both renderer and interactor locate the point through the same
 * scene conversions, chosen by ReferencePointIsInPatientSpace. HitTest reads the render mode and
 * pen on every call, but the renderer type is fixed when OnActivate constructs it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Interactors;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;
using Evvovik.Quatato.Domain;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A SceneModelPoint visualizes a point (that may be moved by user interaction) in 2D or 3D.
    /// </summary>
    public class SceneModelPoint : SceneModel<Scene>, IMovable, IHitTestPoint2D
    {
        #region members
        /// <summary>
        /// Holds the point's position; never null, because the constructor rejects null.
        /// </summary>
        private readonly IPosition3D _controlPoint;
        /// <summary>
        /// Not checked for null; CanMoveTo and MoveTo invoke it directly on every call.
        /// </summary>
        private readonly Func<Point3D,bool> _canMoveTo;
        private ISelectable _selectable;
        private ControlPointRenderModeEnum _controlRenderMode;
        private bool _isVisible;
        private Pen _pen;
        private readonly InteractorMouseConfig _mouseConfig;
        /// <summary>
        /// Defaults to true, so positions are treated as patient-space coordinates unless a caller
        /// changes this.
        /// </summary>
        private bool _referencePointIsInPatientSpace = true;
        #endregion

        #region constructors and destructor
        /// <param name="selectable">Selectable instance (may be NULL)</param>
        public SceneModelPoint(SceneModelConfig<Scene> config, IPosition3D controlPoint, Func<Point3D,bool> canMoveTo, ISelectable selectable = null, InteractorMouseConfig mouseConfig = null) : base(config)
        {
            // Only the control point is required; selectable, canMoveTo and mouseConfig are stored
            // as given.
            if(controlPoint == null)
            {
                throw new ArgumentNullException("controlPoint");
            }

            this._controlPoint = controlPoint;
            this._selectable = selectable;
            this._canMoveTo = canMoveTo;
            this._mouseConfig = mouseConfig;

            // Defaults are set through the properties: circle mode, yellow pen of thickness 5,
            // visible.
            this.ControlRenderMode = ControlPointRenderModeEnum.Circle;
            this.Pen = new Pen(Colors.Yellow, 5);
            this.IsVisible = true;
        }
        #endregion

        #region Properties (including overrides)
        /// <summary>
        /// control point render type. Default: Circle
        /// </summary>
        public ControlPointRenderModeEnum ControlRenderMode
        {
            get 
            { 
                return _controlRenderMode; 
            }
            set 
            {
                _controlRenderMode = value;
            }
        }

        /// <summary>
        /// Visualization flag. if false, this SceneModelPoint is not hit by hit tests
        /// </summary>
        public bool IsVisible
        {
            get 
            { 
                return _isVisible; 
            }
            set 
            { 
                _isVisible = value; 
            }
        }

        /// <summary>
        /// Rendering pen
        /// </summary>
        public Pen Pen
        {
            get 
            {
                return _pen; 
            }
            set 
            {
                _pen = value; 
            }
        }

        /// <summary>
        /// If <see cref="ReferencePointIsInPatientSpace"/> is <see cref="TRUE"/>, reference [xyz] coordinates. Otherwise: replaced with [XYZ] coordinates.
        /// </summary>
        public Point3D ReferencePoint
        {
            get 
            {
                return _controlPoint.Position;
            }
        }

        /// <summary>
        /// If <see cref="TRUE"/>(default), [xyz] equals reference position. Otherwise: [XYZ] equals reference position.
        /// </summary>
        public bool ReferencePointIsInPatientSpace
        {
            get { return _referencePointIsInPatientSpace; }
            set { _referencePointIsInPatientSpace = value; }
        }
        #endregion

        /// <summary>
        /// Tests a canvas-space point against the point's projected canvas position, padded by pen
        /// thickness and tolerance.
        /// </summary>
        public bool HitTest(Point point, double tolerance)
        {
            // if not visible: return false
            if(!this.IsVisible)
            {
                return false;
            }

            // get project point
            var p0 = GetInteractorPoint();

            if(this.ControlRenderMode == ControlPointRenderModeEnum.Square)
            {
                // point rectangle
                var r = new Rect(p0, new Size(this.Pen.Thickness + 2 * tolerance, this.Pen.Thickness + 2 * tolerance));
                // Moves the rectangle up and left by half its size so it is centred on p0. With
                // thickness 5 and tolerance 2, the 9 by 9 box spans p0 plus or minus 4.5 on each
                // axis.
                r.Offset(-1 * (this.Pen.Thickness / 2 + tolerance), -1 * (this.Pen.Thickness / 2 + tolerance));

                return r.Contains(point);
            }
            else if (this.ControlRenderMode == ControlPointRenderModeEnum.Circle)
            {
                var delta = point - p0;

                // The radius is the full pen thickness plus tolerance, not half of it. With
                // thickness 5 and tolerance 2, a point 6.9 away hits, while one exactly 7 away
                // misses because the test is strict.
                return (delta.Length < (this.Pen.Thickness + tolerance));
            }
            else
            {
                // Any other render mode is never hit.
                return false;
            }
        }

        /// <summary>
        /// Interface defintion <see cref="IMovable.CanMoveTo(Point3D)"/>
        /// </summary>
        public bool CanMoveTo(Point3D targetPoint)
        {
            return this._canMoveTo(targetPoint);
        }

        /// <summary>
        /// Interface defintion <see cref="IMovable.MoveTo(Point3D)"/>
        /// </summary>
        public void MoveTo(Point3D targetPoint)
        {
            // A target rejected by the delegate is ignored silently, leaving the position
            // unchanged.
            if (this.CanMoveTo(targetPoint))
            {
                this._controlPoint.Position = targetPoint;
            }
        }

        #region SceneModel overrides
        protected override void OnActivate()
        {
            #region add renderers
            RendererBase renderer;

            // Only Square and Circle are supported here; any other mode throws when the model is
            // activated.
            switch(this.ControlRenderMode)
            {
                case ControlPointRenderModeEnum.Square: // squared
                    // The pen is passed as a lambda, so the renderer reads the current Pen each
                    // time rather than the one set at activation.
                    renderer = new RendererQuadrangle(this.RendererPriority, this.Scene, GetRendererPoint, () => Pen);
                    break;

                case ControlPointRenderModeEnum.Circle: // circle
                    renderer = new RendererCircle(this.RendererPriority, this.Scene, GetRendererPoint, () => Pen);
                    break;

                default:
                    throw new Exception(String.Format("Unsupported render mode: {0}", this.ControlRenderMode));
            }

            this.AddRenderer(renderer);
            #endregion

            #region add interactors
            if (this.EnableInteracting)
            {
                // Passes this instance as the IMovable target, and uses the same canvas point that
                // HitTest uses.
                var interactor = new InteractorMovable(InteractorPriority, this.Scene, this, () => new[] { GetInteractorPoint() }, _mouseConfig);
                interactor.Selectable = _selectable; // set 'ISelectable' object
                this.AddInteractor(interactor);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Returns projection-space coordinates for drawing. Without the patient-space flag, the
        /// stored position is taken to be in projection space already.
        /// </summary>
        private Point3D GetRendererPoint()
        {
            if (!this.ReferencePointIsInPatientSpace)
            {
                return _controlPoint.Position;
            }

            // patient space coordinates -> canvas space
            Point3D point3D = Scene.PatientToProjection(_controlPoint.Position);
            // set default z-value -> must be on top
            return new Point3D(point3D.X, point3D.Y, 0.5);
        }

        /// <summary>
        /// Gives the canvas-space 2D point used for hit testing and interaction. It uses the same
        /// space choice as GetRendererPoint, so the hit area and the drawn marker line up.
        /// </summary>
        private Point GetInteractorPoint()
        {
            if (this.ReferencePointIsInPatientSpace)
            {
                return Scene.PatientToCanvas(this.ReferencePoint);
            }
            else
            {
                return Scene.ProjectionToCanvas(this.ReferencePoint);
            }            
        }

    }
}
