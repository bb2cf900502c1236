#region

using System;
using System.Windows.Media.Media3D;
using Pen = Evvovik.Quatato.Utilities.Pen;

#endregion

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  ///   Represents a renderer for rendering of a quadrangle.
  /// </summary>
  public class RendererQuadrangle : Renderer<Scene>
  {
    #region Constants and Fields

    /// <summary>
    ///   Dependency function.
    /// </summary>
    private readonly Func<Point3D> _pointSource;

    /// <summary>
    ///   Dependency function.
    /// </summary>
    private readonly Func<Pen> _pen;
    #endregion

    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="RendererQuadrangle" /> class.
    /// </summary>
    /// <param name="priority">
    ///   Determines when the renderer will be invoked.
    /// </param>
    /// <param name="scene">
    ///   Belongs to.
    /// </param>
    /// <param name="pointSource">
    ///   Provides the quadrangle.
    /// </param>
    /// <param name="penSource">
    ///   Adds outline and fill color attributes.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///   Thrown if <paramref name="pointSource" /> or <paramref name="penSource" /> is null.
    /// </exception>
    public RendererQuadrangle(PriorityInfo priority, Scene scene, Func<Point3D> pointSource, Func<Pen> penSource) : base(priority, scene)
    {
      // Both delegates are checked at construction, so Render can call them without a null check.
      _pen = penSource ?? throw new ArgumentNullException("penSource");
      _pointSource = pointSource ?? throw new ArgumentNullException("pointSource");
    }

    #endregion

    #region Public Methods

    /// <summary>
    ///   Does the actual rendering of models to the attached device
    ///   context.
    /// </summary>
    public override void Render()
    {
      // The source and pen are read on every frame, so changes by the provider show up at once;
      // unlike the line renderers, this pen goes to the engine as is, without ToRenderingPen
      // scaling.
      MyScene.RenderDevice.Engine.RenderFilledQuadrangle(_pointSource(), _pen());
    }

    #endregion
  }
}
