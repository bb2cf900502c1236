using System;
using Evvovik.Quatato.Utilities;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Contains the capabilities as a 2D scene:
  /// 
  /// It provides a view rectangle that represents the displayable aspects of the rectangle
  /// </summary>
  public abstract class Scene2D : Scene
  {
    /// <summary>
    /// returns the projection plane
    /// </summary>
    public abstract OrientedPlane ProjectionPlane { get; }

    /// <summary>
    /// Returns the oriented rectangle that is spanned by (0|0) and the canvas pixel size defined by
    /// Vector3D(U,V) with its respective error
    /// </summary>
    public OrientedRectangle ViewRectangle
    {
      get { return CreateViewRectangle(); }
    }

    /// <summary>
    /// Rebuilt on every access because framebuffer size, resolution, plane and panning can change
    /// between calls.
    /// </summary>
    private OrientedRectangle CreateViewRectangle()
    {
      var orientedRectangle = new OrientedRectangle();
      var osize = RenderDevice.FramebufferDimension;
      var plane = ProjectionPlane;
      // The edge length is the pixel count times the resolution along the plane axis, e.g. 512
      // pixels at 0.5 per pixel gives an edge of 256 along DirU.
      var du = (plane.DirU * Resolution) * osize.X;
      var dv = (plane.DirV * Resolution) * osize.Y;
      orientedRectangle.U = du;
      orientedRectangle.V = dv;
      // The plane point is the centre of the view, so stepping back half of each edge gives the
      // lower corner.
      var pos = plane.P - (du * 0.5) - (dv * 0.5);
      var vec = Panning;
      // Panning is applied in plane axes after centring, so it shifts the whole rectangle without
      // changing its size.
      pos = pos + plane.DirU * vec.X + plane.DirV * vec.Y;
      orientedRectangle.P = pos;
      return orientedRectangle;
    }

    /// <summary>
    /// Returns a string the represents the scene2d object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return String.Format(CultureInfo.InvariantCulture, "({0}: ViewRect.:{1}, ProjectionPlane:{2})", GetType(),
                           ViewRectangle, ProjectionPlane);
    }
  }
}
