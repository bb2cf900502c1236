#region

using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Debug;
using VelnoLin.Tools.Domain.Core;
using Polygon = Evvovik.Quatato.Domain.GeometricModel<VelnoLin.Tools.CppCliLib.PolygonCliFloat>;
using Pen = Evvovik.Quatato.Utilities.Pen;

#endregion

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  ///   Represents a purely virtual rendering of a polygon, used to visualize calibration crosses etc.
  ///   It does not have an own
  ///   geometric model, instead it is using 3D floating point polygon, which is provided via a delegate.
  ///   The rendering is not shaded but filled.
  /// </summary>
  public class RendererFilledPolygon : Renderer<Scene>, IRenderModes
  {
    #region Constants and Fields

    /// <summary>
    ///   Contains the polygon to be rendered.
    /// </summary>
    private readonly Func<Polygon> _polygonSource;

    /// <summary>
    ///   The pen, where the fill and outline properties can be attached.
    /// </summary>
    private readonly Func<Pen> _penSource;

    /// <summary>
    ///   Contains the possible setting for the current render instance.
    /// </summary>
    private RenderModes3D renderModes;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    ///   Creates a new instance of the <see cref="RendererFilledPolygon" /> class.
    /// </summary>
    /// <param name="priority">
    ///   Determines when the renderer will be invoked.
    /// </param>
    /// <param name="scene">
    ///   The scene, the renderer belongs to.
    /// </param>
    /// <param name="polygonSource">
    ///   A delegate method that returns
    ///   the polygon to be rendered.
    /// </param>
    /// <param name="penSource">
    ///   A delegate method that returns the pen to be used
    ///   for drawing.
    /// </param>
    public RendererFilledPolygon(PriorityInfo priority, Scene scene, Func<Polygon> polygonSource, Func<Pen> penSource)
      : base(priority, scene)
    {
      // Neither delegate is checked for null here, so a null source only fails when Render invokes
      // it, not at construction.
      _polygonSource = polygonSource;
      _penSource = penSource;

      // Each polygon is being rendered with standard rendering parameters.
      RenderModes = new RenderModes3D
      { AlphaBlendEnable = true, SrcBlend = RenderModes3D.BlendFunc.SourceAlpha, DstBlend = RenderModes3D.BlendFunc.InverseSourceAlpha };
    }

    #endregion

    #region Public Methods

    /// <summary>
    ///   Does the actual rendering of models to the attached device
    ///   context.
    /// </summary>
    public override void Render()
    {
      // The polygon is fetched anew on every frame, so changes made by the provider show up
      // without rebuilding the renderer; a null result skips the frame.
      Polygon polygon = _polygonSource();
      if (polygon == null)
        return;

      int numDrawVertices = polygon.Data.GetNumVertices();
      // One extra slot holds a copy of the first vertex so the strip closes back on its start;
      // with three vertices the array has four points.
      var points = new Point3D[numDrawVertices + 1];

      var transform = polygon.CurrentTransform;
      // Vertices are stored untransformed and the model's current transform is applied here on
      // every frame, so moving the model needs no change to the vertex data.
      Matrix3D transformationMatrix = transform.GetFinalMatrix();

      for (int iVertex = 0; iVertex < numDrawVertices; ++iVertex)
      {
        // With zero vertices this loop does nothing and points[0] stays at the origin, so a lone
        // point is drawn there.
        points[iVertex] = transformationMatrix.Transform(polygon.Data.GetVertex(iVertex));
      }

      // Repeat 1st point to close polygon shape path
      points[numDrawVertices] = points[0];

      // Draw outline
      MyScene.RenderDevice.Engine.RenderLines(points, LineRenderMode.Strip, _penSource());
      // Draw the vertices
      MyScene.RenderDevice.Engine.RenderPoints(points, _penSource());
    }

    /// <summary>
    ///   Retrieves the current render modes instance, which can be used
    ///   to define polygon-specific render settings.
    /// </summary>
    public RenderModes3D RenderModes
    {
      // Set to alpha blending with source alpha and inverse source alpha in the constructor, so
      // the fill stays semi-transparent unless a caller replaces it.
      get
      {
        return renderModes;
      }
      set
      {
        renderModes = value;
      }
    }

    #endregion
  }
}
