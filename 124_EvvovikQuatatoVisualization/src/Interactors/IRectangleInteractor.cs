/*
 * Movable, hit-testable rectangle that starts from a 3D position given to InitRectangle and is
 * closed by Finish. Its screen corners come from a delegate that returns points.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.Visualization.Interactors
{
    public interface IRectangleInteractor : IMovable, IHitTestPoint2D
    {
        bool IsComplete { get; }

        Func<IEnumerable<Point>> RectangleCorners { get; }

        void InitRectangle(Point3D position);

        void Finish();
    }
}
