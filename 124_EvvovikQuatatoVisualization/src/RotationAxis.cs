/*
 * Internal choice between horizontal and vertical rotation axes.
 */
namespace Evvovik.Quatato.Visualization
{
    internal enum RotationAxis
    {
        Horizontal,
        Vertical
    }
}
