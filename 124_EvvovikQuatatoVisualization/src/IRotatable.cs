/*
 * Contract for objects rotated by 2D screen-point gestures. Start and end marks bracket a
 * rotation, and Rotate returns an angle for each new point. Fixed-angle left and right steps are
 * also available, and the current rotation matrix can be preserved.
 */
using System.Windows;
using System.Windows.Media.Media3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public interface IRotatable : IHitTestPoint2D
    {
        double CurrentRotationAngle { get; }

        void MarkRotationStart(
            Point point);

        void MarkRotationEnd();

        void ReadjustRotationStart(
            Point point);

        double Rotate(
            Point point);

        void Highlight(
            bool highlight);

        void RotateLeftByGivenAngle(Point point, double angleInDegrees);

        void RotateRightByGivenAngle(Point point, double angleInDegrees);

        void PreserveCurrentRotationMatrix();
    }
}
