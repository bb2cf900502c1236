namespace Evvovik.Quatato.Visualization
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Media3D;

    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Domain.Measurement;
    using Evvovik.Quatato.Utilities;
    using Evvovik.Quatato.Visualization.SceneModels;

    /// <summary>
    ///     Represents a scene model that represents interactive <see cref="Measurement" />.
    /// </summary>
    /// <typeparam name="T"> The <see cref="Scene" /> type. </typeparam>
    public abstract class SceneModelPointBasedMeasurement<T> : SceneModelInteractive<T>, ISceneModelPointBasedMeasurement, Evvovik.Quatato.Visualization.SceneModelInterfaces.ISceneModelInteractive, IPoint3DList, IPosition3D
        where T : Scene
    {
        /// <summary>
        ///     The line pen.
        /// </summary>
        private Pen linePen;

        /// <summary>
        ///     The selection control point pen.
        /// </summary>
        private Pen selectionControlPointPen;

        /// <summary>
        ///     The selection line pen.
        /// </summary>
        private Pen selectionLinePen;

        /// <summary>
        ///     The line render mode.
        /// </summary>
        private LineRenderMode lineRenderMode;

        /// <summary>
        ///     The point pen.
        /// </summary>
        private Pen pointPen;

        /// <summary>
        ///     The text.
        /// </summary>
        private Text3D text;

        /// <summary>
        ///     The control render mode.
        /// </summary>
        private ControlPointRenderModeEnum controlRenderMode;

        /// <summary>
        ///     The target measurement.
        /// </summary>
        private PointBasedMeasurement targetMeasurement;

        /// <summary>
        ///     The target measurement points.
        /// </summary>
        private List<SceneModelPoint> targetMeasurementPoints;

        /// <summary>
        ///     The target measurement line.
        /// </summary>
        private SceneModelLine targetMeasurementLine;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SceneModelPointBasedMeasurement{T}" /> class.
        /// </summary>
        /// <param name="config">
        ///     The <see cref="SceneModelConfig" />.
        /// </param>
        protected SceneModelPointBasedMeasurement(SceneModelConfig<T> config)
            : base(config)
        {
            // New measurement overlays start out selected, so OnIsSelectedChanged can push the
            // state onto Line as soon as a line is assigned and the selection changes again.
            this.IsSelected = true;
        }

        #region Public Properties

        /// <summary>
        ///     Gets or sets the line pen.
        /// </summary>
        public Pen LinePen
        {
            get
            {
                return this.linePen;
            }

            set
            {
                this.linePen = value;
            }
        }

        /// <summary>
        ///     Gets or sets the selection pen the underlying control points.
        /// </summary>
        public Pen SelectionControlPointPen
        {
            get
            {
                return this.selectionControlPointPen;
            }

            set
            {
                this.selectionControlPointPen = value;
            }
        }

        /// <summary>
        ///     Gets or sets the selection pen.
        /// </summary>
        public Pen SelectionLinePen
        {
            get
            {
                return this.selectionLinePen;
            }

            set
            {
                this.selectionLinePen = value;
            }
        }

        /// <summary>
        ///     Gets or sets line render mode.
        /// </summary>
        public LineRenderMode LineRenderMode
        {
            get
            {
                return this.lineRenderMode;
            }

            set
            {
                this.lineRenderMode = value;
            }
        }

        /// <summary>
        ///     Gets or sets the point pen.
        /// </summary>
        public Pen PointPen
        {
            get
            {
                return this.pointPen;
            }

            set
            {
                this.pointPen = value;
            }
        }

        /// <summary>
        ///     Gets or sets the text.
        /// </summary>
        public Text3D Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
            }
        }

        /// <summary>
        ///     Gets or sets the control point render mode.
        /// </summary>
        public ControlPointRenderModeEnum ControlRenderMode
        {
            get
            {
                return this.controlRenderMode;
            }

            set
            {
                this.controlRenderMode = value;
            }
        }

        #region Implementation of IPoint3DList

        /// <summary>
        ///     Gets the points.
        /// </summary>
        public IEnumerable<Point3D> Points
        {
            get
            {
                // Assumes the measurement is also a ReadOnlyControlPointCollection; any other type
                // throws InvalidCastException here, and a null Measurement yields a
                // NullReferenceException rather than an empty sequence.
                return ((ReadOnlyControlPointCollection)this.Measurement).Points;
            }
        }

        #endregion

        #region Implementation of IPosition3D

        /// <summary>
        ///     Gets or sets the position.
        /// </summary>
        public Point3D Position
        {
            get
            {
                // Uses the same cast as Points, so the same rules apply: a null measurement or one
                // that is not a ReadOnlyControlPointCollection fails on read.
                return ((ReadOnlyControlPointCollection)this.Measurement).Position;
            }

            // Writing the position moves the measurement itself, not a copy held by this overlay,
            // so the domain object and every view of it see the change.
            set
            {
                ((ReadOnlyControlPointCollection)this.Measurement).Position = value;
            }
        }

        #endregion

        #endregion

        #region Base Class Overridings

        /// <summary>
        ///     Gets the target <see cref="Domain.Common.DomainObjectBase" /> that is being visualized by this instance.
        /// </summary>
        public object TargetDomainObject
        {
            get
            {
                // Exposes the measurement as a plain object, so callers that need the domain type
                // must cast it themselves; it is null until a derived class assigns Measurement.
                return this.Measurement;
            }
        }

        /// <summary>
        /// Called when the value of the <see cref="SceneModelInteractive{T}.IsSelected"/> property changes.
        /// </summary>
        /// <param name="isSelected">
        /// The value of IsSelected.
        /// </param>
        protected override void OnIsSelectedChanged(bool isSelected)
        {
            // The base class updates its own selection state first; only after that is the line
            // brought into step with it.
            base.OnIsSelectedChanged(isSelected);
            // Line is assigned by derived classes and can still be null while the overlay is being
            // built; in that case only the base state changes.
            if (this.Line != null)
            {
                this.Line.IsSelected = isSelected;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the target measurement.
        /// </summary>
        public PointBasedMeasurement Measurement
        {
            get
            {
                return this.targetMeasurement;
            }

            // Only derived classes assign the measurement, so outside code cannot swap the
            // measurement behind an overlay that is already showing it.
            protected set
            {
                this.targetMeasurement = value;
            }
        }

        /// <summary>
        ///     Returns a value indicating whether the interaction associated with this instance can be finished.
        /// </summary>
        public override bool InteractionCanBeFinished
        {
            get
            {
                // Reads the property once into a local so the null check and the CanBeFinished
                // call act on the same object.
                var tm = this.Measurement;
                if (tm == null)
                {
                    // With no measurement assigned there is nothing to complete, so the
                    // interaction is reported as not finishable rather than throwing.
                    return false;
                }

                return tm.CanBeFinished;
            }
        }
        #endregion

        #region Protected Properties

        /// <summary>
        ///     Gets or sets the target measurement points.
        /// </summary>
        protected List<SceneModelPoint> PointList
        {
            get
            {
                return this.targetMeasurementPoints;
            }

            set
            {
                this.targetMeasurementPoints = value;
            }
        }

        /// <summary>
        ///     Gets or sets the target measurement line.
        /// </summary>
        protected SceneModelLine Line
        {
            get
            {
                return this.targetMeasurementLine;
            }

            set
            {
                this.targetMeasurementLine = value;
            }
        }

        #endregion

        #region Implement Interfaces

        #region Implementation of ISceneModelPointBasedMeasurement

        /// <summary>
        ///     Hit test.
        /// </summary>
        /// <param name="point">
        ///     The point.
        /// </param>
        /// <param name="tolerance">
        ///     The tolerance.
        /// </param>
        /// <returns>
        ///     The result of HitTest.
        /// </returns>
        public bool HitTest(Point point, double tolerance)
        {
            // Hit testing uses only the measurement's line; the control points in PointList are
            // not tested here.
            var line = this.Line;
            if (line == null)
            {
                // With no line yet, nothing can be hit, so a click always misses instead of
                // failing.
                return false;
            }

            // The tolerance is passed through unchanged; its unit and meaning are whatever
            // SceneModelLine.HitTest defines.
            return line.HitTest(point, tolerance);
        }

        #endregion

        #region Implementation of ISceneModelInteractive

        /// <summary>Gets scene.</summary>
        Scene Evvovik.Quatato.Visualization.SceneModelInterfaces.ISceneModelInteractive.Scene
        {
            get
            {
                // The explicit interface members forward to the base class, so interface callers
                // get the same Scene, Activate and Deactivate behaviour as direct callers.
                return base.Scene;
            }
        }

        /// <summary>Forces a call to activate.</summary>
        void Evvovik.Quatato.Visualization.SceneModelInterfaces.ISceneModelInteractive.Activate()
        {
            base.Activate();
        }

        /// <summary>Forces a call to Deactivate.</summary>
        void Evvovik.Quatato.Visualization.SceneModelInterfaces.ISceneModelInteractive.Deactivate()
        {
            base.Deactivate();
        }

        #endregion

        #endregion
    }
}
