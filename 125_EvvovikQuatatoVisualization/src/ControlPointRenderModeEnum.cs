/*
 * Shapes, circle or square, in which control points can be drawn.
 */
namespace Evvovik.Quatato.Visualization
{
    public enum ControlPointRenderModeEnum
    {
        Circle,
        Square
    }

  
}
