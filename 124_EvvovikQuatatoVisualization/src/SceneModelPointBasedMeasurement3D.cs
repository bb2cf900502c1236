/*
 * Shows a point-based measurement in a 3D scene as a line, one marker per control point, and a
 * hidden-by-default text label. The constructor builds these child models from the measurement and
 * subscribes to its control point add and remove events, which keep the marker list in step.
 * OnActivate attaches all children to one shared renderer group and one interactor group. Each
 * render pass copies visibility, selection pens and text style onto the children. Dispose
 * unsubscribes and disposes every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization {
	public class SceneModelPointBasedMeasurement3D :
		SceneModelPointBasedMeasurement<Scene3D>,
		Domain.IPoint3DList,
		Domain.IPosition3D {
		/// <summary>
		/// Label showing the measurement text; OnBeginRendering sets its visibility and style.
		/// </summary>
		readonly SceneModelAnchoredText _anchoredText;

		readonly SceneModelConfigFactory<Scene> _configFactory;

		public SceneModelPointBasedMeasurement3D(SceneModelConfig<Scene3D> config, Domain.Measurement.PointBasedMeasurement measurement)
			: base(config) {
			if (measurement == null) {
				throw new ArgumentNullException("measurement");
			}
			Measurement = measurement;
			Measurement.ControlPointAddedEvent += Measurement_ControlPointAddedEvent;
			Measurement.ControlPointRemovedEvent += Measurement_ControlPointRemovedEvent;
			EnableInteracting = true;

			LinePen = new Utilities.Pen(System.Windows.Media.Colors.Yellow, 3);
			PointPen = new Utilities.Pen(System.Windows.Media.Colors.Yellow, 5);
			SelectionLinePen = new Utilities.Pen(System.Windows.Media.Colors.Red, 3);
			SelectionControlPointPen = new Utilities.Pen(System.Windows.Media.Colors.LightYellow, 6);
			ControlRenderMode = ControlPointRenderModeEnum.WithLineToMouseCursor;
			LineRenderMode = LineRenderMode.DirectLine;

			Text = new Text3D {
				Color = new Utilities.ArgbColor(System.Windows.Media.Colors.White),
				Typeface = new System.Windows.Media.Typeface("Arial"),
				Size = PresentationConfiguration.AnnotationFontSize
			};

			// Each GetNext call gives one child its config: the line first, then the markers, then
			// the label, then markers added later.
			_configFactory = new SceneModelConfigFactory<Scene>(config.Scene);
			Line = new SceneModelLine(_configFactory.GetNext(), this);

			PointList = new List<SceneModelPoint>();
			foreach (var point in Measurement) {
				PointList.Add(new SceneModelPoint(_configFactory.GetNext(), point, p => true, this));
			}

			_anchoredText = new SceneModelAnchoredText(_configFactory.GetNext(), this, true) {
				IsVisible = false
			};

			IsVisible = true;
		}

		/// <summary>
		/// Unsubscribing stops add and remove events from creating or disposing markers after this
		/// model is disposed.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (disposing) {
				Measurement.ControlPointAddedEvent -= Measurement_ControlPointAddedEvent;
				Measurement.ControlPointRemovedEvent -= Measurement_ControlPointRemovedEvent;
				Line.Dispose();
				_anchoredText.Dispose();
				foreach (SceneModelPoint point in PointList) {
					point.Dispose();
				}
			}
		}

		protected override void OnActivate() {
			// Line, label and markers share these groups, so they render and interact as one unit;
			// interaction priority is fixed at 1.
			RendererGroupList<Scene3D> rendererEntry = new RendererGroupList<Scene3D>(RendererPriority, Scene);
			InteractorGroup interactorEntry = new InteractorGroup(new PriorityInfo(1), Scene);
			_anchoredText.TargetRendererGroup = rendererEntry;
			Line.TargetRendererGroup = rendererEntry;
			Line.TargetInteractorGroup = interactorEntry;
			Line.EnableInteracting = EnableInteracting;
			AddInteractor(interactorEntry);
			AddRenderer(rendererEntry);

			Line.Activate();
			_anchoredText.Activate();

			foreach (SceneModelPoint point in PointList) {
				point.TargetRendererGroup = rendererEntry;
				point.TargetInteractorGroup = interactorEntry;
				point.ControlRenderMode = ControlRenderMode;
				point.Activate();
			}
		}

		protected override void OnBeginRendering(object sender, System.EventArgs e) {
			// The line and the label are hidden when the model is hidden or the measurement has no
			// points.
			Line.IsVisible = (IsVisible && Measurement.Any());
			Line.LinePen = (IsSelected ? SelectionLinePen : LinePen);
			Line.LineRenderMode = LineRenderMode;

			_anchoredText.IsVisible = (IsVisible && Measurement.Any());
			_anchoredText.Text.Text = Measurement.MeasurementText;
			_anchoredText.Text.Size = Text.Size;
			_anchoredText.Text.Color = Text.Color;
			_anchoredText.Text.Typeface = Text.Typeface;

			// Markers are activated or deactivated on every pass to follow IsVisible, and take the
			// selection pen while the model is selected.
			foreach (SceneModelPoint point in PointList) {
				if (IsVisible) {
					point.Pen = (IsSelected ? SelectionControlPointPen : PointPen);
					point.Activate();
				} else {
					point.Deactivate();
				}
			}
		}

		protected override void OnDeactivate() {
			Line.Deactivate();
			_anchoredText.Deactivate();
			foreach (SceneModelPoint point in PointList) {
				point.Deactivate();
			}
		}

		/// <summary>
		/// The new marker wraps the measurement's point at the added index and is appended to the
		/// end of the list.
		/// </summary>
		void Measurement_ControlPointAddedEvent(object sender, Domain.ControlPointEventArgs e) {
			SceneModelPoint newPoint = new SceneModelPoint(_configFactory.GetNext(), Measurement[e.AddedIndex],
					p => true, this);
			newPoint.ControlRenderMode = ControlRenderMode;
			PointList.Add(newPoint);

			// An inactive model only records the marker, because OnActivate wires every listed
			// marker later. An active one joins it to the first registered renderer and the line's
			// interactor group, which are the groups OnActivate created.
			if (IsActive) {
				newPoint.TargetRendererGroup = m_Renderers[0] as RendererGroupList;
				newPoint.TargetInteractorGroup = Line.TargetInteractorGroup;
				newPoint.Activate();
			}
		}

		/// <summary>
		/// Removes the marker at the position of the removed point; events without control point
		/// args, or with no marker at that position, remove nothing.
		/// </summary>
		void Measurement_ControlPointRemovedEvent(object sender, System.EventArgs e) {
			Domain.ControlPointEventArgs args = e as Domain.ControlPointEventArgs;
			SceneModelPoint point = (args == null) ? null
				: PointList.FirstOrDefault(p => p.ReferencePoint == args.AddedControlPoint.Position);
			if (point != null) {
				point.Deactivate();
				point.Dispose();
				PointList.Remove(point);
			}
		}
	}
}
