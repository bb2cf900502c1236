#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Pen = Evvovik.Quatato.Utilities.Pen;

#endregion

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  ///   Represents a renderer for lines and points.
  /// </summary>
  public class RendererLines : Renderer<Scene>
  {
    #region Constants and Fields

    /// <summary>
    ///   Contains the kind of line rendering mode to use.
    /// </summary>
    private readonly LineRenderMode _lineRenderMode;

    /// <summary>
    ///   The pen to plot the lines.
    /// </summary>
    private readonly Func<Pen> _penSource;

    /// <summary>
    ///   Contains the source method of points to be rendered.
    /// </summary>
    private readonly Func<IList<Point3D>> _pointSource;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="RendererLines" /> class.
    /// </summary>
    /// <param name="priority">
    ///   Determines when the renderer will be invoked.
    /// </param>
    /// <param name="scene">
    ///   The scene this render instance belongs to.
    /// </param>
    /// <param name="lineRenderMode">
    ///   The line rendering style.
    /// </param>
    /// <param name="penSource">
    ///   A delegate method that returns the pen to be used
    ///   for drawing.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///   Thrown if <paramref name="penSource" /> or <paramref name="pointSource" /> is
    ///   null.
    /// </exception>
    public RendererLines(PriorityInfo priority, Scene scene, Func<IList<Point3D>> pointSource, LineRenderMode lineRenderMode, Func<Pen> penSource) : base(priority, scene)
    {
      // The pen is fetched and scaled on each frame rather than stored, so pen changes and scene
      // scaling changes both take effect at once.
      _lineRenderMode = lineRenderMode;
      _penSource = penSource ?? throw new ArgumentNullException("penSource");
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
      IList<Point3D> points = _pointSource();

      // Fewer than two points cannot form a segment, so null, empty or single-point lists draw
      // nothing.
      if (points != null && points.Count > 1)
        MyScene.RenderDevice.Engine.RenderLines(points, _lineRenderMode, _penSource().ToRenderingPen(MyScene.VisualElementScaling));
    }

    #endregion
  }
}
