/*
 * Lists three rotation axes, named U, V and N.
 */
namespace Evvovik.Quatato.Visualization
{
    public enum RotAxis 
    {
        UAxis,
        VAxis,
        NAxis
    }
}
