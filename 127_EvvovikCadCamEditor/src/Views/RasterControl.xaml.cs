/*
 * Re-centres the 40-unit tiled brush on each resize, so the grid pattern sits symmetrically within
 * the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.CadCamEditor.Views
{
  public partial class RasterControl
  {
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      base.OnRenderSizeChanged(sizeInfo);

      // For example, width 130 gives remainder 10, plus 40 because 3 whole tiles is odd, halved to
      // 25.
      var xOffset = sizeInfo.NewSize.Width % 40;
      if ((int)(sizeInfo.NewSize.Width / 40) % 2 > 0)
      {
        xOffset += 40f;
      }

      var yOffset = sizeInfo.NewSize.Height % 40;
      if ((int)(sizeInfo.NewSize.Height / 40) % 2 > 0)
      {
        yOffset += 40f;
      }

      Brush.Viewport = new Rect(xOffset / 2f, yOffset / 2f, 40, 40);
    }
  }
}
