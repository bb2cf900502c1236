/*
 * Models an interactive rotation ring (a torus) about an axis through a centre point, used to turn
 * a rotatable parent by mouse drags or fixed angle steps. Rotation is held in two matrices: the
 * committed m_finalRotationMatrix and the in-progress m_CurrentRotationMatrix, which Transform
 * applies after the initial transform. PreserveCurrentRotationMatrix folds the current matrix into
 * the final one and recomputes the rotated axis. Each step sends the axis and angle to the parent,
 * then commits both the ring and the parent. OnActivate builds the ring's renderer and registers
 * it with the rendering controller; hit tests and tangent lookups need that renderer's projection
 * matrix for an orthographic mouse ray.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Media3D;

using VelnoLin.Tools.CppCliLib;
using VelnoLin.Infrastructure.Core;


namespace Evvovik.Quatato.Visualization
{
	// Our scene model for the rotation circle
	public partial class SceneModelRotationCircle : SceneModel<Scene3DVolumetric>, IRotatable
	{
		// internals

		// highlight state
		public bool _IsHighlighted;

		// arrows can visible but disabled!
		public bool LeftArrowVisible;
		public bool RightArrowVisible;

		// where on the circle are the two arrows currently placed
		public Vector3D ArrowsReferenceTranslation = new Vector3D(0.0, 0.0, 0.0);


		// the initialdirection of the pointer, the ray from the eye to where mouse click happend
		public Vector3D _initialPointerDirection;

		// the initial transform
		public Matrix3D _initialTransform;

		// the rotational transform, final and current
		protected Matrix3D m_finalRotationMatrix;
		/// <summary>
		/// Rotation of the step in progress; it is reset to identity each time it is folded into
		/// m_finalRotationMatrix.
		/// </summary>
		protected Matrix3D m_CurrentRotationMatrix;

		// a renderingController needed to make sure we can render out needed resource information
		private ICadCamRenderingController m_CadCamRenderingController;
		/// <summary>
		/// Null until OnActivate, yet HitTest, RotateRightByGivenAngle and
		/// GetSphereIntersectionFromMousePos all dereference it, so they require activation first.
		/// </summary>
		private IRotationCircleRenderer m_CircleRenderer;

		/// <summary>
		/// Half-width of the dot-product band in HitTestWithBoundingBox within which a ray counts
		/// as edge-on to the ring plane.
		/// </summary>
		private const double Epsilon = 0.01;

		private Point3D _center;
		/// <summary>
		/// Axis as given at construction. The current axis is recomputed from it by the committed
		/// rotation in PreserveCurrentRotationMatrix.
		/// </summary>
		private Vector3D _initialRotationAxisDirection;
		private Vector3D _currentRotationAxisDirection;
		private double _currentRotationAngle;
		private ISceneModelRotatable _rotatableParent;
		private double _torusOuterRadius;
		private double _torusInnerRadius;
		private Vector3D m_TorusColor;
		private Vector3D m_HighlightedColor;
		private bool _isVisible;

		private Point3D m_BoundingBoxMinimum;
		private Point3D m_BoundingBoxMaximum;
		private double m_BoundingSphereRadius;
		private double m_HitTestTolerance;

		private System.Windows.Point m_RotationStartPoint;

		private Vector3D _firstIsectPoint;
		private Vector3D _secondIsectPoint;

		private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(SceneModelRotationCircle));

		//--------------------------------------------------------

		// constructors

		/// <summary>
		/// constructs and initialize object. Object is ready to be added to a scene after constructor call.
		/// </summary>
		public SceneModelRotationCircle
		(
			SceneModelConfig<Scene3DVolumetric> config,
			Point3D center,
			double torusOuterRadius,
			double torusInnerRadius,
			Vector3D rotationAxisDirection,
			Vector3D initialPointerDirection,
			Matrix3D initialTransform,
			Vector3D _initialColor,
			ISceneModelRotatable rotatableParent
		)
			:
			base(config)
		{
			try
			{
				_rotatableParent = rotatableParent;
				_initialPointerDirection = initialPointerDirection;

				_currentRotationAngle = 0.0;

				LeftArrowVisible = false;
				RightArrowVisible = false;
				ArrowsReferenceTranslation = new Vector3D(0.0, 0.0, 0.0);

				_center = center;
				_torusOuterRadius = torusOuterRadius;
				_torusInnerRadius = torusInnerRadius;
				_initialRotationAxisDirection = rotationAxisDirection;
				_currentRotationAxisDirection = rotationAxisDirection;
				TorusColor = _initialColor;

				Vector3D negativeColor = -_initialColor;
				Vector3D oneVector = new Vector3D(1.0, 1.0, 1.0);

				// Bright version of the color!
				Vector3D differenceColor = oneVector + negativeColor;
				// Moves each channel 30% of the way toward 1.0. For example, colour (0.5, 0, 1)
				// gives highlight (0.65, 0.3, 1).
				Vector3D scaledDifferenceColor = 0.3 * differenceColor;

				Vector3D highlightedColor = _initialColor + scaledDifferenceColor;
				HighlightedTorusColor = highlightedColor;

				// Tolerance is four times the tube radius; for example, inner radius 0.5 gives
				// 2.0.
				m_HitTestTolerance = torusInnerRadius * 4.0;

				_IsHighlighted = false;

				// The box is flat in z, matching the normal (0, 0, 1) that the hit test uses in
				// local space. For example, centre at the origin, outer radius 10 and tolerance 2
				// give a box from (-12, -12, -2) to (12, 12, 2).
				Point3D boundingBoxMin =
					new Point3D(_center.X - _torusOuterRadius - m_HitTestTolerance,
								_center.Y - _torusOuterRadius - m_HitTestTolerance,
								_center.Z - m_HitTestTolerance);
				m_BoundingBoxMinimum = boundingBoxMin;


				Point3D boundingBoxMax =
					new Point3D(_center.X + (m_HitTestTolerance + _torusOuterRadius),
								_center.Y + (m_HitTestTolerance + _torusOuterRadius),
								_center.Z + m_HitTestTolerance);
				m_BoundingBoxMaximum = boundingBoxMax;

				// Sphere used for tangent lookups: outer radius plus the tube diameter, for
				// example 10 + 2 * 0.5 = 11.
				m_BoundingSphereRadius = _torusOuterRadius + torusInnerRadius * 2.0;

				_initialTransform = initialTransform;
				Vector3D color = _initialColor;
				// The torus keeps the initial color that TorusColor was set to above.
				m_TorusColor = color;

				// new Matrix3D() is the identity, so both rotations start empty and Transform
				// equals the initial transform.
				Matrix3D tempMatrix = new Matrix3D();
				m_CurrentRotationMatrix = tempMatrix;

				Matrix3D tempMatrix2 = new Matrix3D();
				m_finalRotationMatrix = tempMatrix2;

				_isVisible = true;

				m_CircleRenderer = null;

			}
			catch
			{
				// The base part is disposed before rethrowing, because the caller never receives
				// the half-built object.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Only drops references to the parent, renderer and controller; nothing is disposed here.
		/// </summary>
		private void OnDisposing()
		{
			// clean up scene specific members
			_rotatableParent = null;

			m_CircleRenderer = null;

			if (m_CadCamRenderingController != null)
			{
				m_CadCamRenderingController = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					OnDisposing();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// The finalizer path skips OnDisposing, whose work is only clearing managed
				// references.
				base.Dispose(false);
			}
		}


		// properties
		public Matrix3D Transform
		{
			get
			{
				//Transformation order: (identity)-->initialR-->rotational-->currentR
				Matrix3D result = _initialTransform;
				// Matrix3D is a struct, so Append changes only the local copy and leaves the
				// fields as they are.
				result.Append(m_finalRotationMatrix);
				result.Append(m_CurrentRotationMatrix);

				return result;
			}
		}

		public Matrix3D FinalRotation
		{
			get
			{
				// Committed rotation with the in-progress one applied, without the initial
				// transform.
				Matrix3D result = m_finalRotationMatrix;
				result.Append(m_CurrentRotationMatrix);

				return result;
			}
		}

		public virtual bool IsVisible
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

		public virtual Vector3D TorusColor
		{
			get
			{
				return m_TorusColor;
			}
			set
			{
				m_TorusColor = value;
			}
		}

		public virtual Vector3D HighlightedTorusColor
		{
			get
			{
				return m_HighlightedColor;
			}
			set
			{
				m_HighlightedColor = value;
			}
		}

		public virtual double CurrentRotationAngle
		{
			get
			{
				return _currentRotationAngle;
			}
		}

		public Vector3D FirstSphereIsect
		{
			set
			{
				_firstIsectPoint = value;
			}
			get
			{
				return _firstIsectPoint;
			}
		}

		public Vector3D SecondSphereIsect
		{
			set
			{
				_secondIsectPoint = value;
			}
			get
			{
				return _secondIsectPoint;
			}
		}
		// methods

		public virtual bool HitTest(System.Windows.Point point, double tolerance)
		{
			if (!IsVisible)
				return false;


			return HitTestWithBoundingBox(point, tolerance);
		}

		/// <summary>
		/// Commits the in-progress rotation on the ring and then on the parent, keeping the two in
		/// step.
		/// </summary>
		public virtual void MarkRotationEnd()
		{
			PreserveCurrentRotationMatrix();
			_rotatableParent.PreserveCurrentRotationMatrix(this);
		}

		/// <summary>
		/// Also commits any pending rotation, so the new drag begins with an identity current
		/// matrix measured from point.
		/// </summary>
		public virtual void MarkRotationStart(System.Windows.Point point)
		{
			// Resetting current rotation angle.
			_currentRotationAngle = 0.0;
			m_RotationStartPoint = point;
			PreserveCurrentRotationMatrix();
			_rotatableParent.PreserveCurrentRotationMatrix(this);

		}

		// This method ensures that the final and the current rotational matrix are preserved and set to start in the new
		// mouse position.
		public virtual void ReadjustRotationStart(System.Windows.Point point)
		{
			// After Rotate(point), the end/start pair commits the result and makes point the new
			// start of the drag.
			Rotate(point);

			MarkRotationEnd();
			MarkRotationStart(point);
		}

		public virtual void Highlight(bool highlight)
		{
			if (highlight != _IsHighlighted)
				_IsHighlighted = highlight;
		}

		// Replaces the current rotation matrix by a rotation around the given axis by the given angle
		public virtual void ApplyRotationAround(Vector3D rotationAxis, double angle)
		{
			// Starts from identity, so this replaces rather than adds to the in-progress rotation.
			// WPF's Quaternion(axis, angle) takes the angle in degrees.
			Matrix3D currTransform = new Matrix3D();
			Quaternion quatRotation = new Quaternion(rotationAxis, angle);
			currTransform.Rotate(quatRotation);
			m_CurrentRotationMatrix = currTransform;
		}

		public virtual void RotateLeftByGivenAngle(System.Windows.Point point, double angleInDegrees)
		{
			// A left rotation is a right rotation by the negated angle.
			RotateRightByGivenAngle(point, -angleInDegrees);
		}

		public virtual void RotateRightByGivenAngle(System.Windows.Point point, double angleInDegrees)
		{
			// The sign is chosen by comparing the renderer's right-arrow direction with the ring
			// tangent at the mouse point. A dot of zero or more keeps the angle; otherwise it is
			// negated. For example, 15 degrees with dot -0.4 rotates by -15.
			Vector3D rightArrowPointingDirection = m_CircleRenderer.GetRightArrowPointingDirection();

			Vector3D tangentialRotationDirection = GetTangentialDirAt(point);
			double dotProduct = Vector3D.DotProduct(rightArrowPointingDirection, tangentialRotationDirection);
			s_Logger.Debug("RotateLeft: dot = " + dotProduct);

			if (dotProduct >= 0.0)
			{
				_currentRotationAngle = angleInDegrees;
			}
			else
			{
				_currentRotationAngle = -angleInDegrees;
			}

			// Rotates the parent about the current axis, then commits and restarts at point, so
			// each call is one discrete step.
			_rotatableParent.ApplyRotationAround(_currentRotationAxisDirection, _currentRotationAngle);
			MarkRotationEnd();
			MarkRotationStart(point);
		}

		public virtual void PreserveCurrentRotationMatrix()
		{
			// Append applies the current rotation after the committed one. For example, a
			// committed 30 degrees followed by 15 degrees about the same axis gives 45.
			m_finalRotationMatrix.Append(m_CurrentRotationMatrix);

			Matrix3D identity = new Matrix3D();
			m_CurrentRotationMatrix = identity;

			// The axis is taken from the initial axis through the whole committed rotation each
			// time, not from the previous current axis, then normalised.
			Vector3D newRotationAxisDirection = m_finalRotationMatrix.Transform(_initialRotationAxisDirection);
			_currentRotationAxisDirection = newRotationAxisDirection;
			_currentRotationAxisDirection.Normalize();
		}

		public virtual void SetCadCamRenderingController(ICadCamRenderingController renderingController)
		{
			m_CadCamRenderingController = renderingController;
		}

		public void RotateByAngle(double angle)
		{
			// Pending rotation is committed first, so the angle applies from the committed state;
			// both are committed again after the parent turns.
			PreserveCurrentRotationMatrix();
			_rotatableParent.PreserveCurrentRotationMatrix(this);

			_currentRotationAngle = angle;
			_rotatableParent.ApplyRotationAround(_currentRotationAxisDirection, angle);

			PreserveCurrentRotationMatrix();
			_rotatableParent.PreserveCurrentRotationMatrix(this);
		}

		public void ResetRotation()
		{
			PreserveCurrentRotationMatrix();

			// Both matrices return to identity. The following preserve then sets the current axis
			// back to the normalised initial axis.
			Matrix3D tempMatrix = new Matrix3D();
			m_CurrentRotationMatrix = tempMatrix;

			Matrix3D tempMatrix2 = new Matrix3D();
			m_finalRotationMatrix = tempMatrix2;

			PreserveCurrentRotationMatrix();
		}

		protected override void OnActivate()
		{
			// m_CadCamRenderingController must be set through SetCadCamRenderingController before
			// activation. The renderer is built with the initial axis and receives this model as a
			// back-reference.
			RendererRotationCircle thisModelsRenderer
				=
				new RendererRotationCircle
				(
					RendererPriority,
					Scene,
					_center,
					_initialRotationAxisDirection,
					_torusOuterRadius,
					_torusInnerRadius,
					this
				);

			m_CircleRenderer = thisModelsRenderer;
			m_CadCamRenderingController.AddGeometryRenderer(thisModelsRenderer);
		}

		// helpers
		private bool HitTestWithBoundingBox(System.Windows.Point point, double tolerance)
		{
			// The inverse of Transform maps the mouse ray into the ring's local frame, so the
			// fixed box and the (0, 0, 1) normal hold under any applied rotation.
			Matrix3D projMatrix = m_CircleRenderer.GetProjectionMatrix();
			Ray mouseRay = Scene.GetRayFromCanvasPixelOrthographic(point, projMatrix);

			//Transform it with the inverse transformation
			Matrix3D tempTransform = Transform;
			tempTransform.Invert();

			Ray transformedMouseRay = Ray.Transform(mouseRay, tempTransform);

			//Now lets ray trace this ray with the circle.
			//But first we have to do a bounding box test, since this is faster
			List<double> tValues = new List<double>();
			int numIntersections = Intersectiond.RayAABox(transformedMouseRay,
				m_BoundingBoxMinimum, m_BoundingBoxMaximum, tValues);

			bool hit = false;
			if (numIntersections > 0)
			{
				Vector3D rayDir = transformedMouseRay.Direction;
				rayDir.Normalize();
				// Check if the angle between the ray and the normal is big enough
				// In that case, we are dealing with a side hit. (straight on hit)
				Vector3D normal = new Vector3D(0.0, 0.0, 1.0);
				double normalAngleDot = Vector3D.DotProduct(normal, rayDir);

				//Straight on hit
				if ((normalAngleDot < Epsilon) && (normalAngleDot > -Epsilon))
				{
					return true;
				}

				bool smallCircleJustHit = false;
				bool bigCircleJustHit = false;
				// Each crossing is judged by its distance r from the centre in the ring plane;
				// with outer radius 10 and tolerance 2 the band runs from 8 to 12. A point inside
				// the band that the ray faces hits at once. Otherwise, an outside point (r > 12)
				// facing the ray and an inside point (r < 8), in either order, make a hit, since
				// the ray passes over the ring between them.
				foreach (double temp in tValues)
				{
					Vector3D offset = temp * transformedMouseRay.Direction;
					Point3D hitPosTorusSpace = transformedMouseRay.Start + offset;
					Point3D center = new Point3D(_center.X, _center.Y, 0.0);
					Point3D hitPosTorusSpace2D = new Point3D(hitPosTorusSpace.X, hitPosTorusSpace.Y, 0.0);
					Vector3D centerHitPosDiff = hitPosTorusSpace2D - center;

					double centerHitPosDiffLength = centerHitPosDiff.Length;

					if ((centerHitPosDiffLength >= (_torusOuterRadius - m_HitTestTolerance))
						&&
						(centerHitPosDiffLength <= (_torusOuterRadius + m_HitTestTolerance)))
					{
						if (CheckForFrontsideHit(rayDir, hitPosTorusSpace))
						{
							hit = true;
							break;
						}

						continue;
					}

					if (centerHitPosDiffLength >= (_torusOuterRadius - m_HitTestTolerance))
					{
						if (smallCircleJustHit)
						{
							if (CheckForFrontsideHit(rayDir, hitPosTorusSpace))
							{
								hit = true;
								break;
							}
						}
						else
						{
							if (CheckForFrontsideHit(rayDir, hitPosTorusSpace))
							{
								// We have a large circle hit on the frontside!
								bigCircleJustHit = true;
							}
						}

						continue;
					}

					if (centerHitPosDiffLength <= (_torusOuterRadius + m_HitTestTolerance))
					{
						if (bigCircleJustHit)
						{
							hit = true;
							break;
						}
						else
						{
							smallCircleJustHit = true;
						}
					}
				}
			}

			return hit;
		}

		private Vector3D GetTangentialDirAt(System.Windows.Point point)
		{
			// The intersection point is normalised as a vector, and the tangent is the current
			// axis crossed with it, normalised again.
			Point3D isectPoint = GetSphereIntersectionFromMousePos(point);
			Vector3D colVector = new Vector3D(isectPoint.X, isectPoint.Y, isectPoint.Z);
			colVector.Normalize();

			Vector3D tangentialDir = Vector3D.CrossProduct(_currentRotationAxisDirection, colVector);
			tangentialDir.Normalize();

			return tangentialDir;
		}


		private Point3D GetSphereIntersectionFromMousePos(System.Windows.Point point)
		{
			Matrix3D projMatrix = m_CircleRenderer.GetProjectionMatrix();
			Ray mouseRay = Scene.GetRayFromCanvasPixelOrthographic(point, projMatrix);

			// Creating bounding sphere
			List<double> tValues = new List<double>();

			// tValues[0] gives the point used. When the ray misses the sphere, the closest point
			// on the sphere is returned instead, so a point is always produced.
			bool hit = Intersectiond.RaySphere(mouseRay, _center, m_BoundingSphereRadius, tValues);

			if (hit)
			{
				Vector3D dir = mouseRay.Direction;
				dir.Normalize();

				Vector3D offset = tValues[0] * dir;
				Point3D isectPoint = mouseRay.Start + offset;

				return isectPoint;
			}

			return Intersectiond.FindClosestPointOnSphere(mouseRay, _center, m_BoundingSphereRadius);
		}

		private bool CheckForFrontsideHit(Vector3D rayDirection, Point3D hitPosTorusSpace)
		{
			Vector3D hitPosDiff = hitPosTorusSpace - _center;
			hitPosDiff.Normalize();

			// The hit counts as frontside when the dot of the centre-to-hit direction and the ray
			// is below 0.18, that is, when the angle between them exceeds about 79.6 degrees.
			double straightOnHitThreshold = 0.18;

			double rayHitDot = Vector3D.DotProduct(hitPosDiff, rayDirection);

			if (rayHitDot < straightOnHitThreshold)
				return true;

			return false;
		}
	}
}
