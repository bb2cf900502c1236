/*
 * Contract for a scene model that yields TLine segments with a pen and render mode. It can also
 * return separate horizontal and vertical lines, each with its color through an out parameter.
 */
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public interface ISceneModelLines<out TScene, out TLine>
    {
        Pen LinePen { get; set; }

        LineRenderMode LineRenderMode { get; set; }

        TScene Scene { get; }

        TLine[] GetLines();

        bool RenderLinesSeparate();

        TLine[] GetHorizontalLine(out ArgbColor horizontalColor);

        TLine[] GetVerticalLine(out ArgbColor verticalColor);
    }
}
