/*
 * Keeps a 2D slice view of a point-based measurement in step with that measurement, drawing one
 * scene point per control point plus a connecting line and an anchored text label. The constructor
 * builds scene points for the existing control points and subscribes to the measurement's add and
 * remove events, so later edits create or dispose matching scene points. Activation creates one
 * renderer group and one interactor group, bound to the measurement, and shares them among the
 * line, the label and every point. Each render pass then recomputes visibility from the points'
 * distance to the projection plane and picks pens by selection state. While the measurement has
 * fewer than its maximum control points, StartInteraction adds a creator interactor, and Finish
 * removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModels;
using Point = System.Windows.Point;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    #region using

    

    #endregion

    public class SceneModelPointBasedMeasurement2DSlice : SceneModelPointBasedMeasurement<Scene2D>, IControlPointCreator
    {
        #region fields

        /// <summary>
        /// Supplies one config per scene point through GetNext, for both the initial points and the
        /// ones added later.
        /// </summary>
        private readonly SceneModelConfigFactory<Scene> _sceneModelConfigFactory;
        private readonly SceneModelAnchoredText _sceneModelAnchoredText;
        /// <summary>
        /// Set only by StartInteraction when the measurement is incomplete, and cleared again by
        /// Finish, so it is null outside an active placement.
        /// </summary>
        private InteractorControlPointCreatorAndMover _controlPointCreatorAndMover;

        #endregion

        /// <summary>
        /// The default textPosition of (0,0,0) means no position was given, so an explicit origin
        /// is ignored just like an omitted argument.
        /// </summary>
        public SceneModelPointBasedMeasurement2DSlice(SceneModelConfig<Scene2D> config, PointBasedMeasurement measurement, Point3D textPosition = new Point3D())
            : base(config)
        {
            Measurement = measurement ?? throw new ArgumentNullException(nameof(measurement));
            // These subscriptions drive every later change to PointList, and Dispose(true) removes
            // them.
            Measurement.ControlPointAddedEvent += MeasurementControlPointAddedEvent;
            Measurement.ControlPointRemovedEvent += MeasurementControlPointRemovedEvent;

            // Configure

            EnableInteracting = true;
            LinePen = new Pen(new ArgbColor(Colors.Yellow), 1);
            PointPen = new Pen(new ArgbColor(Colors.Yellow), 5);
            SelectionLinePen = new Pen(new ArgbColor(Colors.Red), 3);
            SelectionControlPointPen = new Pen(new ArgbColor(Colors.LightYellow), 6);
            ControlRenderMode = ControlPointRenderModeEnum.CircleVis;
            LineRenderMode = LineRenderMode.NeverRight;
            Text = new Text3D
            {
                Color = new ArgbColor(Colors.White),
                Typeface = new Typeface("Arial"),
                Size = PresentationConfiguration.AnnotationFontSize,
            };

            //Point Factory
            _sceneModelConfigFactory = new SceneModelConfigFactory<Scene>(config.Scene, 2, 2);

            //create some infrastructure
            PointList = new List<SceneModelPoint>(Measurement.Select(CreateSceneModelPoint));

            //create text
            var textConfig = new SceneModelConfig<Scene>(config.Scene, new PriorityInfo(1),
                new PriorityInfo(measurement.MaxControlPoints + 1));
            // The label's second priority and the line's first priority are set one past
            // MaxControlPoints, for example 4 for a three-point measurement.
            _sceneModelAnchoredText = new SceneModelAnchoredText(textConfig, this)
            {
                Alignment = CornerPosition.Right,
                AlignmentMargin = new Thickness(3, 3, 3, 3)
            };
            // A stored label position is applied only when the measurement already has points;
            // otherwise the anchored text keeps its own placement.
            if (Measurement.Points.Any() && textPosition != new Point3D())
            {
                _sceneModelAnchoredText.Position = textPosition;
            }


            //create line.
            var lineConfig = new SceneModelConfig<Scene>(config.Scene,
            new PriorityInfo(measurement.MaxControlPoints + 1),
                new PriorityInfo(1));
            Line = new SceneModelLine(lineConfig, this, this);


            IsVisible = true;
        }

        public bool CanBeFinished => Measurement.CanBeFinished;

        /// <summary>
        /// With MaxControlPoints 2 and Count 2 this is true, and StartInteraction then adds no
        /// creator interactor.
        /// </summary>
        public bool IsComplete => Measurement.Count >= Measurement.MaxControlPoints;

        public void RemoveLastControlPoint()
        {
            // The matching scene point is removed by MeasurementControlPointRemovedEvent, not
            // here. On an empty measurement the index passed is -1.
            Measurement.RemoveAt(Measurement.Count - 1);
        }

        public void Add(Point3D point)
        {
            // Adding raises ControlPointAddedEvent, which builds and, if active, activates the new
            // scene point.
            Measurement.Add(point);
        }

        /// <summary>
        /// Each scene point receives this as its position check. A candidate is accepted only if it
        /// lies more than 0.1 from the last point: last (0,0,0) against (0.05,0,0) gives length
        /// 0.05 and is rejected.
        /// </summary>
        public bool CanSetLastPointPosition(Point3D point)
        {
            //check if the final added point is same and then do no accept input.
            var vector = Points.Last() - point;
            return vector.Length > 0.1;
        }

        public void SetLastPointPosition(Point3D point)
        {
            Measurement.Last().Position = point;
        }

        public override void StartInteraction()
        {
            if (!IsComplete)
            {
                // Priority 10000 is passed to this interactor, and it is added only while points
                // are still missing.
                _controlPointCreatorAndMover = new InteractorControlPointCreatorAndMover(new PriorityInfo(10000), Scene, this, Measurement.ToCursor());

                AddInteractor(_controlPointCreatorAndMover);
            }
        }

        /// <summary>
        /// Dispose this SceneModel
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the measurement from calling back into this disposed model, and
            // the line, the label and each point are disposed with it.
            base.Dispose(disposing);
            if (disposing)
            {
                Measurement.ControlPointAddedEvent -= MeasurementControlPointAddedEvent;
                Measurement.ControlPointRemovedEvent -= MeasurementControlPointRemovedEvent;
                Line.Dispose();
                _sceneModelAnchoredText.Dispose();
                foreach (var p in PointList)
                {
                    p.Dispose();
                }
            }
        }
        #region SceneModel

        /// <summary>
        /// overload 
        /// </summary>
        protected override void OnActivate()
        {
            // Both groups are bound to the measurement. MeasurementControlPointAddedEvent later
            // reads them back as m_Renderers[0] and m_Interactors[0], so they must be the first
            // interactor and renderer added here.
            var rendererGroupList = new RendererGroupList<Scene2D>(Priorities.Renderers[GetType()], Scene);
            rendererGroupList.BindPromoter(Measurement);

            var interactorGroup = new InteractorGroup(Priorities.Interactors[GetType()], Scene);
            interactorGroup.BindPromoter(Measurement);

            _sceneModelAnchoredText.TargetRendererGroup = rendererGroupList;
            _sceneModelAnchoredText.TargetInteractorGroup = interactorGroup;
            _sceneModelAnchoredText.EnableInteracting = EnableInteracting;

            Line.TargetRendererGroup = rendererGroupList;
            Line.TargetInteractorGroup = interactorGroup;
            Line.EnableInteracting = EnableInteracting;

            AddInteractor(interactorGroup);
            AddRenderer(rendererGroupList);
            Line.Activate();

            // Points present at activation get the shared groups here, while points added
            // afterwards get them in MeasurementControlPointAddedEvent.
            foreach (var point in PointList)
            {
                point.TargetRendererGroup = rendererGroupList;
                point.TargetInteractorGroup = interactorGroup;
                point.EnableInteracting = EnableInteracting;
                point.ControlRenderMode = ControlRenderMode;
                point.Activate();
            }

            _sceneModelAnchoredText.Activate();
        }

        /// <summary>
        /// overload to set all pen and visibility properties
        /// </summary>
        protected override void OnBeginRendering(object sender, EventArgs eventArgs)
        {
            // A single flag hides the line, the label and the points together whenever the
            // measurement is off the current slice.
            var isVisible = IsLineVisible() && IsVisible;

            Line.IsVisible = isVisible;
            Line.LinePen = IsSelected ? SelectionLinePen : LinePen;
            Line.LineRenderMode = LineRenderMode;

            _sceneModelAnchoredText.IsVisible = isVisible;
            // The label text is taken from the measurement on every pass, so value changes appear
            // without extra events.
            _sceneModelAnchoredText.Text.Text = Measurement.MeasurementText;
            _sceneModelAnchoredText.Text.Color = Text.Color;
            _sceneModelAnchoredText.Text.Size = Text.Size;
            _sceneModelAnchoredText.Text.Typeface = Text.Typeface;

            foreach (var point in PointList)
            {
                if (isVisible)
                {
                    point.Pen = IsSelected ? SelectionControlPointPen : PointPen;
                    // Points are activated or deactivated on every pass, so they follow the slice
                    // as the projection plane moves.
                    point.Activate();
                }
                else
                {
                    point.Deactivate();
                }
            }
        }

        /// <summary>
        /// overloaded to deactivate all Model Items
        /// </summary>
        protected override void OnDeactivate()
        {
            Line.Deactivate();
            _sceneModelAnchoredText.Deactivate();
            foreach (var point in PointList)
            {
                point.Deactivate();
            }
        }
        #endregion SceneModel

        /// <summary>
        /// shows the line only if all points of the PointBasedMeasurement lie close to the projection plane
        /// </summary>
        private bool IsLineVisible()
        {
            // Every point must lie within 3.0 of the plane by absolute distance. Distances 1.2 and
            // -2.5 show the line, while a single 3.1 hides it. With no points, the line is hidden.
            if (Points.Any())
                return Points.All(point => Math.Abs(DistanceComputation.PointPlane3D(point, Scene.ProjectionPlane.P, Scene.ProjectionPlane.DirN)) <= 3.0);

            return false;
        }

        private void MeasurementControlPointAddedEvent(object sender, ControlPointEventArgs eventArgs)
        {
            // AddedIndex indexes the measurement, so the scene point wraps the control point just
            // inserted.
            var point = new SceneModelPoint(_sceneModelConfigFactory.GetNext(), Measurement[eventArgs.AddedIndex],
                CanSetLastPointPosition, this);

            PointList.Add(point);

            // When inactive, the point only joins PointList, and OnActivate wires it up later.
            if (IsActive)
            {
                point.TargetRendererGroup = (RendererGroupList) m_Renderers[0];
                point.TargetInteractorGroup = (InteractorGroup) m_Interactors[0];
                point.ControlRenderMode = ControlRenderMode;
                point.EnableInteracting = EnableInteracting;
                point.Activate();
            }
        }

        /// <summary>
        /// Subscriptions are forwarded to the label, so handlers receive the label's new Point3D
        /// when it is dragged.
        /// </summary>
        public event EventHandler<Point3D> TextPositionChangedEvent
        {
            add => _sceneModelAnchoredText.PositionChangedEvent += value;
            remove => _sceneModelAnchoredText.PositionChangedEvent -= value;
        }

        void MeasurementControlPointRemovedEvent(object sender, EventArgs eventArgs)
        {
            // Arguments of any other type are ignored and leave PointList unchanged.
            if (!(eventArgs is ControlPointEventArgs controlPointEventArgs))
                return;

            //find point with position of removed point taken from event args
            var controlPoint = PointList.FirstOrDefault(sceneModelPoint => sceneModelPoint.ReferencePoint == controlPointEventArgs.AddedControlPoint.Position);
            // The match is by equal position, so of two points at the same spot the first is
            // removed. With no match, nothing changes.
            if (controlPoint == null)
                return;

            // The point is deactivated before disposal so it leaves its groups first, then it is
            // dropped from PointList so later passes skip it.
            controlPoint.Deactivate();
            controlPoint.Dispose();
            PointList.Remove(controlPoint);
        }

        public override void Finish()
        {
            // Removing the creator interactor after the base finish stops further points from
            // being placed.
            base.Finish();

            if (_controlPointCreatorAndMover != null)
            {
                this.RemoveInteractor(_controlPointCreatorAndMover);
                _controlPointCreatorAndMover = null;
            }
        }

        private SceneModelPoint CreateSceneModelPoint(ControlPoint point)
        {
            // Only the render mode is set here, and groups and interaction settings come later in
            // OnActivate.
            var sceneModelPoint = new SceneModelPoint(_sceneModelConfigFactory.GetNext(), point, CanSetLastPointPosition, this);
            sceneModelPoint.ControlRenderMode = ControlRenderMode;
            return sceneModelPoint;
        }
    }
}
