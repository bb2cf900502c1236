/*
 * Draws a polyline on each render: the point list is fetched anew from a delegate, null lists and
 * lists with fewer than two points draw nothing, and the scene model's selection state decides
 * which pen is used.
 */
using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;

using System.Collections.Generic;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Renderer for polylines
  /// </summary>
  public class RendererPolyLine<TScene> : Renderer<Scene> where TScene : Scene
  {
    #region Data Members

    private readonly Func<IList<Point3D>> _pointSource;
    private readonly SceneModelLineBase<TScene> _sceneModel;
    private Pen _Pen;

    #endregion

    /// <summary>
    /// Gets or sets the pen
    /// </summary>
    public Pen Pen
    {
      get { return _Pen; }
      set { _Pen = value; }
    }

    #region Public Methods

    /// <summary>
    /// render method
    /// </summary>
    public override void Render()
    {
      var result = _pointSource();
      if (null == result)
        return;

      // One point cannot form a segment, so lists of zero or one point are skipped.
      if (result.Count > 1)
      {
        var pen = _sceneModel.IsSelected ? _sceneModel.SelectionLinePen : _sceneModel.LinePen;

        m_Device.Engine.RenderLines(
                            result,
                            LineRenderMode.MultipleLines,
                            pen.ToRenderingPen(MyScene.VisualElementScaling)
                           );
      }
    }

    #endregion

  }
}
