using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The spline of a panorama curve: its control points in the axial plane (mm), a rotation about
    /// Z (degrees) and a translation in the axial plane.
    /// </summary>
    public sealed class OwsSpline
    {
        public OwsSpline(IEnumerable<Point3D> controlPoints, double rotationZ, Vector translationXY)
        {
            ControlPoints = (controlPoints ?? Enumerable.Empty<Point3D>()).ToList();
            RotationZ = rotationZ;
            TranslationXY = translationXY;
        }

        public IReadOnlyList<Point3D> ControlPoints { get; }

        public double RotationZ { get; }

        public Vector TranslationXY { get; }
    }
}
