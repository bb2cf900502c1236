using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
  public partial class AbsoluteDateTimelineLabel
  {
    /// <summary>
    /// The size of <paramref name="text"/> in the label's font, in scene units: the text is
    /// scaled to the label height <see cref="TimelineLabel.MaxTextHeight"/>, and scaled down
    /// further when it would be wider than <see cref="TimelineLabel.MaxTextWidth"/>.
    /// </summary>
    private Size MeasureText(string text)
    {
      var typeface = new Typeface(Label.FontFamily, Label.FontStyle, Label.FontWeight, Label.FontStretch);
      var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, Label.FontSize, Brushes.Black, 1.0);

      double width = formattedText.WidthIncludingTrailingWhitespace;
      double height = formattedText.Height;
      if (width <= 0 || height <= 0)
      {
        return new Size(0, 0);
      }

      double scale = MaxTextHeight / height;
      if (width * scale > MaxTextWidth)
      {
        scale = MaxTextWidth / width;
      }

      return new Size(width * scale, height * scale);
    }
  }
}
