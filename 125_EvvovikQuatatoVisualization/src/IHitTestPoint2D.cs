using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Contract for objects that can be picked by a 2D point. Implementations decide the hit
    /// themselves, so the tolerance is measured in the same units as the point they receive.
    /// </summary>
    public interface IHitTestPoint2D
    {
        /// <summary>
        /// Determines whether a specified point in 2D space is hit by a particular object. The object determines whether
        /// it was hit based on the tolerance provided. The tolerance is indicative of how closed the point needs to be before it is considered a hit. 
        /// </summary>
        /// <param name="point">The point in 2D space where the hit test should take place</param>
        /// <param name="tolerance">The distance from the object's edge at which the hit test should still occur</param>
        /// <returns>If the hit test is successful, true, otherwise false</returns>
        bool HitTest(Point point, double tolerance);
    }
}
