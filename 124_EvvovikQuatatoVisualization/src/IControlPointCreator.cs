/*
 * Contract for building 3D control points step by step: points are appended, the last one can be
 * checked, moved or removed, and Finish closes the sequence.
 */
using System.Windows.Media.Media3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public interface IControlPointCreator
    {
        bool IsComplete { get; }

        bool CanBeFinished { get; }

        void Add(
            Point3D point);

        bool CanSetLastPointPosition(
            Point3D position);

        void SetLastPointPosition(
            Point3D position);

        void RemoveLastControlPoint();

        void Finish();
    }
}
