/*
 * Shows a point-based measurement as a polyline in a 2D scene and lets the user add points to it.
 * Add writes straight into the measurement. StartInteraction installs a control-point creator
 * interactor unless the strip is complete. OnActivate registers a polyline renderer that calls
 * GetPoints on demand. The line is drawn and hit-testable only while every measurement point lies
 * within 3 units of the scene's projection plane.
 */
namespace Evvovik.Quatato.Visualization
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media.Media3D;
	using Evvovik.Quatato.Domain;
	using Evvovik.Quatato.Domain.Measurement;
	using Evvovik.Quatato.Utilities;
	using Evvovik.Quatato.Visualization.SceneModelInterfaces;
	using Evvovik.Quatato.Visualization.SceneModels;
    using VelnoLin.Tools.CppCliLib;

    public class SceneModelLineStrip : SceneModelLineBase<Scene2D>, IControlPointCreator, ISceneModelPointBasedMeasurement
	{
		private InteractorControlPointCreator _controlPointCreator;
		private bool _isComplete;

		private readonly PointBasedMeasurement _measurement;

		public SceneModelLineStrip(SceneModelConfig<Scene2D> config, PointBasedMeasurement measurement, Pen linePen)
			: base(config, linePen)
		{
			_measurement = measurement;
			IsComplete = false;
			IsSelected = false;
			IsVisible = true;

			EnableInteracting = true;
		}

		public bool IsComplete
		{
			get { return _isComplete; }
			private set
			{
				_isComplete = value;
			}
		}

		public bool CanBeFinished => true;

		public PointBasedMeasurement Measurement
		{
			get { return _measurement; }
		}

		public bool HitTest(Point point, double tolerance)
		{
			// A hidden strip, or one with any point off the plane, can never be picked.
			if (!IsVisible || !IsLineVisible())
				return false;

			return HitTestWithPoint(point, Measurement.Points, tolerance, true);
		}

		public void Add(Point3D point)
		{
			Measurement.Add(point);
		}

		public void RemoveLastControlPoint()
		{
		}

		public bool CanSetLastPointPosition(Point3D point)
		{
			return true;
		}

		public void SetLastPointPosition(Point3D point)
		{
		}

		public override void StartInteraction()
		{
			if (IsComplete)
				return;

			// The interactor gets this model, which implements IControlPointCreator, as its
			// target.
			_controlPointCreator = new InteractorControlPointCreator(new PriorityInfo(10000), Scene, this);
			AddInteractor(_controlPointCreator);
		}

		protected override void OnActivate()
		{
			// GetPoints is passed as a callback, so the drawn points are taken from the
			// measurement when the renderer asks, not copied once here.
			AddRenderer(new RendererPolyLine<Scene2D>(
							Priorities.Renderers[GetType()],
							GetPoints,
							this
							)
						);
		}

		private IList<Point3D> GetPoints()
		{
			// Null is returned for zero or one point, since a single point cannot form a segment.
			if (!IsVisible || !IsLineVisible() || _measurement.Count <= 1)
				return null;

			// Measurement points are stored in patient coordinates and converted to projection
			// coordinates for drawing.
			return Points.Select(point => Scene.PatientToProjection(point)).ToList();
		}

		private bool IsLineVisible()
		{
			// Each point's absolute distance to the projection plane must be at most 3. For
			// example, points at 0.5 and 2.9 keep the line visible, but one point at 3.2 hides the
			// whole strip.
			return _measurement.All(point => Math.Abs(DistanceComputation.PointPlane3D(point.Position, Scene.ProjectionPlane.P, Scene.ProjectionPlane.DirN)) <= 3);
		}

		public Point3D Position
		{
			get { return Measurement.Position; }
			set { Measurement.Position = value; }
		}

		public IEnumerable<Point3D> Points
		{
			get { return _measurement.Points; }
		}

		Scene ISceneModelInteractive.Scene
		{
			get { return Scene; }
		}

		void ISceneModelInteractive.Activate()
		{
			Activate();
		}

		void ISceneModelInteractive.Deactivate()
		{
			Deactivate();
		}
	}
}
