/*
 * A timeline label that draws its date text on a 3D quad and keeps a mirror label matched in depth
 * and color; setting Text resizes the quad to the measured text before storing it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineMirrorView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
  public partial class AbsoluteDateTimelineLabel : TimelineLabel
  {
    private AbsoluteDateMirrorTimelineLabel _mirrorLabel;

    public AbsoluteDateMirrorTimelineLabel MirrorLabel
    {
      get { return _mirrorLabel; }
    }

    public override string Text
    {
      get { return Label.Text; }
      set
      {
        // Null or empty text keeps the previous quad geometry and only clears the label text.
        if (!string.IsNullOrEmpty(value))
          FormatDrawingContext(value);
        Label.Text = value;
      }
    }

    public override double PositionZ
    {
      get { return TranslateTransformation.OffsetZ; }
      set
      {
        TranslateTransformation.OffsetZ = value;
        // The mirror takes the same depth so the pair stays aligned.
        _mirrorLabel.TranslateTransformation.OffsetZ = value;
      }
    }

    protected override void SetBrushColor(Color color)
    {
      LineBrush.Color = color;
      TextBrush.Color = color;
      BaseLineBrush.Color = color;
      _mirrorLabel.LineMirrorBrush.GradientStops.First().Color = color;
      // The mirror line fades from the full color to the same RGB at zero alpha.
      _mirrorLabel.LineMirrorBrush.GradientStops.Last().Color = new Color()
      {
        A = 0,
        R = color.R,
        G = color.G,
        B = color.B
      };
    }

    private void FormatDrawingContext(string text)
    {
      Size textSize = MeasureText(text);
      // The left edge stays at -11.57 and the top at 3.75; text 40 wide and 10 high spans -11.57
      // to 28.43 across and -6.25 to 3.75 down.
      double y1 = -11.57 + textSize.Width;
      double y2 = 3.75 - textSize.Height;
      // Clearing first leaves exactly four corners: bottom-right, top-right, top-left,
      // bottom-left.
      TextGeometry.Positions.Clear();
      TextGeometry.Positions.Add(new Point3D(y1, y2, 0.0));
      TextGeometry.Positions.Add(new Point3D(y1, 3.75, 0.0));
      TextGeometry.Positions.Add(new Point3D(-11.57, 3.75, 0.0));
      TextGeometry.Positions.Add(new Point3D(-11.57, y2, 0.0));
    }
  }
}
