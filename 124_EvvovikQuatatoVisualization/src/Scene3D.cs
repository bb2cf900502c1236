using System.Collections.Generic;
using Evvovik.Quatato.Domain;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Contains the capabitilites of the scene as 3D scene
  /// </summary>
  public abstract class Scene3D : Scene
  {
    private readonly IList<RenderLight> m_LightSources;

    /// <summary>
    /// gets and sets the current rotation information as a Vector3D in x,y and z
    /// </summary>
    public abstract Vector3D Rotation { get; set; }
    /// <summary>
    /// gets or sets the clipping plane of the scene. the instructions to adjust with the clipping plane can be bound
    /// to the visibility of the slices. the reason for this is because of the matrix operation of the slices and the instructions that apply to it
    /// </summary>
    public abstract OrientedPlane ClippingPlane { get; set; }

    /// <summary>
    /// gets the value stating if the clipping plane is active or not. the current slice can determined the activation or deactivation of the clipping plane visualization
    /// </summary>
    public abstract bool IsClippingPlaneActive { get; }

    /// <summary>
    /// Provides access to the lightsources that are relevant for renderers to light fragments
    /// </summary>
    public IList<RenderLight> LightSources
    {
      get { return m_LightSources; }
    }

    /// <summary>
    /// Projects a point between patient space and projection space
    /// </summary>
    /// <param name="worldCoord">the world coordinate in patient space</param>
    /// <returns>the projected coordinate in projection space</returns>
    public override Point3D PatientToProjection(Point3D worldCoord)
    {
      // In a 3D scene patient space and projection space coincide, so both conversions return
      // their input.
      return worldCoord;
    }

    /// <summary>
    /// Projects a point between patient space and projection space
    /// </summary>
    /// <param name="projectionCoord">the projection coordinate in projection space</param>
    /// <returns>the projected point in patient space</returns>
    public override Point3D ProjectionToPatient(Point3D projectionCoord)
    {
      return projectionCoord;
    }


    /// <summary>
    /// Determines a RayCLI from the near plane to the far plane of the scene by the current canvas position
    /// uses the current perspective projection-matrix to compute the correct near and far points in scene
    /// </summary>
    /// <param name="canvasPoint">the position on the canvas</param>
    /// <returns>the corresponding ray in the 3D scene in scene space</returns>
    public VelnoLin.Tools.CppCliLib.Ray GetRayFromCanvasPixel(Point canvasPoint)
    {
      // Depth 0 and 1 give the points on the near and far planes under the current projection, so
      // the ray spans the whole view volume.
      var near = CanvasToPatient(canvasPoint, 0);
      var far = CanvasToPatient(canvasPoint, 1);

      // Start and End are both scene points, so the ray's direction and length follow from the
      // near-to-far distance.
      return new VelnoLin.Tools.CppCliLib.Ray() { Start = near, End = far };
    }

    /// <summary>
    /// Determines a RayCLI from the near plane to the far plane of the scene by the current canvas position
    /// uses the provided perspective projection-matrix to compute the correct near and far points in scene
    /// </summary>
    /// <param name="canvasPoint">the position on the canvas</param>
    /// <param name="orthoProjection">a provided matrix of a perspective projection plane</param>
    /// <returns>the corresponding ray in the 3D scene in scene space</returns>
    public VelnoLin.Tools.CppCliLib.Ray GetRayFromCanvasPixelOrthographic(System.Windows.Point canvasPoint, Matrix3D orthoProjection)
    {
      // Same near and far depths as GetRayFromCanvasPixel, but with the supplied matrix instead of
      // the scene's current projection.
      var near = CalculateScenePositionFromCanvasPoint(canvasPoint, orthoProjection, 0);
      var far = CalculateScenePositionFromCanvasPoint(canvasPoint, orthoProjection, 1);
      return new VelnoLin.Tools.CppCliLib.Ray() { Start = near, End = far };
    }

    /// <summary>
    /// determines if a point in scene space is contained by the region of interest (ROI)
    /// <para>a 3D scene has no region of interest, so this always returns false</para>
    /// </summary>
    /// <param name="canvasPosition">the canvas position to check</param>
    /// <returns>bool value to state if the position is in the region of interest</returns>
    public override bool IsPointInsideROI(Point canvasPosition)
    {
      // There is no region of interest in 3D, so no canvas position is ever reported as inside.
      return false;
    }

    /// <summary>
    /// Restricts the canvas position to the provided region of interest
    /// <para>Returns the point in scene space as a restricted position in scene space</para>
    /// </summary>
    /// <param name="canvasPosition">the canvas position</param>
    /// <returns>the position of the canvas position restricted by the region of interest</returns>
    public override Point ClipCanvasPositionToROI(Point canvasPosition)
    {
      // Without a region of interest there is nothing to clip to, so the position is returned
      // unchanged.
      return canvasPosition;
    }

    /// <summary>
    /// Restricts a bounding box moved by an offset to the region of interest
    /// </summary>
    /// <param name="ref2D">the reference position on the canvas</param>
    /// <param name="offset">the offset to apply</param>
    /// <param name="objectBoundsAabb">the axis aligned bounds of the object</param>
    /// <returns>the reference position moved by the offset</returns>
    public override Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb)
    {
      // The offset is applied without restriction and the object bounds are ignored, since there
      // is no region of interest to stay within.
      return ref2D + offset;
    }
  }
}
