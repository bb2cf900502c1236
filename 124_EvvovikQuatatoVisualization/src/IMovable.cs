/*
 * Contract for objects hit-tested in 2D that move in 3D, with a reference point and a CanMoveTo
 * check ahead of MoveTo.
 */
using System.Windows.Media.Media3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public interface IMovable : IHitTestPoint2D
    {
        Point3D ReferencePoint { get; }

        bool ReferencePointIsInPatientSpace { get; }

        bool CanMoveTo(Point3D targetPoint);

        void MoveTo(
            Point3D targetPoint);
    }
}
