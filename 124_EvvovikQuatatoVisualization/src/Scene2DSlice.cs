using System;
using Evvovik.Quatato.Utilities;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Contains capabilities of the scene to rotate and position the stack (SCS)
  /// </summary>
  public abstract class Scene2DSlice : Scene2D
  {
    /// <summary>
    /// returns the current number of slices
    /// </summary>
    public abstract UInt32 SliceCount { get; }

    /// <summary>
    /// Gets and sets the rotation angle of the scene
    /// </summary>
    public abstract Rotation RotationAngle { get; set; }

    /// <summary>
    /// rotates the scene along an axis
    /// </summary>
    /// <param name="axisRotation"></param>
    public abstract void RotateAroundAxis(AxisRotation axisRotation);

    /// <summary>
    /// Performs request for a position change, about the SCS
    /// </summary>
    /// <param name="delta">the delta that describes the requested position change in SCS</param>
    /// <param name="interactionState">the state of the position change</param>
    public abstract void RoiPositionDeltaFunction(Vector3D delta, InteractionStateEnum interactionState);

    /// <summary>
    /// Changes the position of the stack.
    /// This can be different from roi-shifting, by smoothing effects to adjust between datasets.
    /// <remarks>Do not use ChangePosition to change the position in general... use only if inevitable!</remarks>
    /// </summary>
    /// <param name="position">the new position of the stack</param>
    public abstract void ChangePosition(Point3D position);

    /// <summary>
    /// Projects a point between patient space and projection space
    /// </summary>
    /// <param name="worldCoord">the world coordinate in patient space</param>
    /// <returns>the projected coordinate in projection space</returns>
    public override Point3D PatientToProjection(Point3D worldCoord)
    {
      // The plane's to-world matrix maps projection space to patient space, so its inverse maps
      // patient to projection; the matrix must be invertible.
      var projectionPlane = ProjectionPlane;
      var matrix = projectionPlane.GetToWorldTransformation();
      // Matrix3D is a value type, so inverting this local copy leaves the plane's own
      // transformation unchanged.
      matrix.Invert();
      return matrix.Transform(worldCoord);
    }

    /// <summary>
    /// Projects a point between projection space and patient space
    /// </summary>
    /// <param name="projectionCoord">the projection coordinate in projection space</param>
    /// <returns>the projected point in patient space</returns>
    public override Point3D ProjectionToPatient(Point3D projectionCoord)
    {
      // Uses the plane's transformation directly, making this the exact inverse of
      // PatientToProjection for the same plane.
      var projectionPlane = ProjectionPlane;
      var matrix = projectionPlane.GetToWorldTransformation();
      return matrix.Transform(projectionCoord);
    }
  }
}
