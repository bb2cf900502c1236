/*
 * Contract for an interactive clipping plane hit-tested in 2D: screen-point drags bracketed by
 * start and end marks, a direct 3D move, and highlighting.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public interface IClippingPlane : IHitTestPoint2D
    {
        void MarkDraggingStart(
            Point point);

        void MarkDraggingEnd();

        void DragAlongNormal(
            Point point);

        void MoveTo(
            Point3D targetPoint);

        void SetHighlighted(
            bool highlighted);
    }
}
