#region

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Pen = Evvovik.Quatato.Utilities.Pen;
using ArgbColor = Evvovik.Quatato.Utilities.ArgbColor;

#endregion

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  ///   Represents a renderer for lines and points, that are realized as an instance of
  ///   <see cref="Line2D" /> or <see cref="Line3D" />, accessible through an implementation of
  ///   <see cref="ISceneModelLines{TModelScene,TLine}" />. Internally, it is builting on matching specialized methods
  ///   <see cref="ISceneModelLines{TScene,TLine}.RenderLinesSeparate" /> and
  ///   <see cref="ISceneModelLinesGeneric.GetHorizontalLine" /> to distinguish between vertical and horizontal lines.
  ///   This is especially useful when rendering a rectangle as an aggregation of four instances #
  ///   of <see cref="Line2D" />.
  ///   Please refer to <see cref="ISceneModelLinesGeneric.GetHorizontalLine" /> for further details.
  /// </summary>
  public class RendererLinesGeneric<TLine> : Renderer<Scene>
  {
    #region Constants and Fields

    /// <summary>
    ///   The geometric line model scene, as received through the constructor
    /// </summary>
    private readonly ISceneModelLines<Scene, TLine> _sceneModel;
    #endregion

    /// <summary>
    ///   Creates the renderer for the lines of <paramref name="sceneModel" />, in the model's scene.
    /// </summary>
    public RendererLinesGeneric(PriorityInfo priority, ISceneModelLines<Scene, TLine> sceneModel)
      : base(priority, sceneModel.Scene)
    {
      _sceneModel = sceneModel;
    }

    #region Methods

    /// <summary>
    ///   Renders all lines.
    /// </summary>
    private void RenderAllLines()
    {
      // The 2D and 3D endpoints are kept apart because they go to separate RenderLines overloads,
      // and only 3D lines also get their endpoints drawn as points.
      var points = new List<Point>();
      var points3D = new List<Point3D>();

      // Each line adds its start then its end, so the lists fit a mode that pairs consecutive
      // points; two lines give four points.
      TLine[] lines = _sceneModel.GetLines();
      for (int i = 0; i < lines.Length; i++)
      {
        TLine line = lines[i];
        // A line that is neither Line3D nor Line2D is skipped without notice.
        var line3D = line as Line3D;
        if (line3D != null)
        {
          points3D.Add(line3D.Start);
          points3D.Add(line3D.End);
        }

        var line2D = line as Line2D;
        if (line2D != null)
        {
          points.Add(line2D.Start);
          points.Add(line2D.End);
        }
      }

      Pen pen = _sceneModel.LinePen.ToRenderingPen(MyScene.VisualElementScaling);

      // Skipping empty lists avoids a draw call when a scene holds only one kind of line.
      if (points.Any())
        m_Device.Engine.RenderLines(points, _sceneModel.LineRenderMode, pen);
      if (points3D.Any())
      {
        m_Device.Engine.RenderLines(points3D, _sceneModel.LineRenderMode, pen);

        m_Device.Engine.RenderPoints(points3D, pen);
      }
    }

    /// <summary>
    ///   Renders all lines, that are either vertical or horizontal depending.
    /// </summary>
    private void RenderColoredHorizontalAndVerticalLines()
    {
      // horizontalPoints gathers horizontal endpoints and verticalPoints vertical ones; only Line2D entries are
      // kept, so 3D lines never appear in this coloured mode.
      var horizontalPoints = new List<Point>();
      var verticalPoints = new List<Point>();

      // Determine the nature of all lines, i.e. wether they are vertical or horizontal.
      ArgbColor horizontalColor;
      // The colours come out of the same calls that return the lines, and they replace the pen
      // colour for each group.
      ArgbColor verticalColor;
      TLine[] pHorizontal = _sceneModel.GetHorizontalLine(out horizontalColor);
      TLine[] pVertical = _sceneModel.GetVerticalLine(out verticalColor);
      TLine[] lines;

      // We begin by collecting the start/end points of all horizontal lines.
      for (int iLine = 0; iLine < pHorizontal.Length; iLine++)
      {
        TLine line = pHorizontal[iLine];
        var line2D = line as Line2D;
        if (line2D != null)
        {
          horizontalPoints.Add(line2D.Start);
          horizontalPoints.Add(line2D.End);
        }
      }

      lines = pVertical;

      // Again, we add the start/end points of each vertical line.
      for (int iLine = 0; iLine < lines.Length; iLine++)
      {
        TLine line = lines[iLine];
        var line2D = line as Line2D;
        if (line2D != null)
        {
          verticalPoints.Add(line2D.Start);
          verticalPoints.Add(line2D.End);
        }
      }

      // One pen is reused for both groups, so each RenderLines call must finish before its colour
      // is changed.
      Pen pen = _sceneModel.LinePen.ToRenderingPen(MyScene.VisualElementScaling);

      // The vertical lines are rendered first, using their own color.
      pen.Color = verticalColor;

      if (verticalPoints.Any())
        m_Device.Engine.RenderLines(verticalPoints, _sceneModel.LineRenderMode, pen);

      pen.Color = horizontalColor;

      if (horizontalPoints.Any())
        m_Device.Engine.RenderLines(horizontalPoints, _sceneModel.LineRenderMode, pen);
    }
    #endregion

    #region Public Methods

    /// <summary>
    ///   Does the actual rendering of models to the attached device
    ///   context.
    /// </summary>
    public override void Render()
    {
      // Determine rendering scheme and perform the rendering.
      if (_sceneModel.RenderLinesSeparate())
        RenderColoredHorizontalAndVerticalLines();
      else
        RenderAllLines();
    }

    #endregion
  }
}
