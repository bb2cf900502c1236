/*
 * Chooses between hit testing with a ray and with a point.
 */
namespace Evvovik.Quatato.Visualization
{
    public enum HitTestMode
    {
        HitTestWithRay,
        HitTestWithPoint
    }
}
