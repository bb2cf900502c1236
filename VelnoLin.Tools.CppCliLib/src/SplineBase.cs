using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A 3D curve through control points, parameterised from 0 (first control point) to 1 (last),
    /// with an evenly spaced sampling (SampledPoints, and SampledNormals: the horizontal normals,
    /// perpendicular to the tangent and to Z).
    /// </summary>
    public abstract class SplineBase
    {
        private readonly List<Point3D> _controlPoints;
        private readonly List<Point3D> _sampledPoints = new List<Point3D>();
        private readonly List<Vector3D> _sampledNormals = new List<Vector3D>();

        protected SplineBase(IEnumerable<Point3D> controlPoints, int numberOfSamples)
        {
            if (controlPoints == null)
                throw new ArgumentNullException(nameof(controlPoints));
            _controlPoints = controlPoints.ToList();
            if (_controlPoints.Count < 2)
                throw new ArgumentException("A spline needs at least two control points.", nameof(controlPoints));
            if (numberOfSamples < 2)
                throw new ArgumentOutOfRangeException(nameof(numberOfSamples), "At least two samples are needed.");
            Resample(numberOfSamples);
        }

        public IList<Point3D> ControlPoints => _controlPoints;

        public IList<Point3D> SampledPoints => _sampledPoints;

        public IList<Vector3D> SampledNormals => _sampledNormals;

        /// <summary>
        /// Length of the sampled polyline.
        /// </summary>
        public double Length
        {
            get
            {
                double length = 0.0;
                for (int i = 1; i < _sampledPoints.Count; i++)
                    length += (_sampledPoints[i] - _sampledPoints[i - 1]).Length;
                return length;
            }
        }

        /// <summary>
        /// The point of the curve at <paramref name="param"/> (0..1, clamped).
        /// </summary>
        public abstract Point3D GetPoint(double param);

        /// <summary>
        /// The (not normalised) tangent of the curve at <paramref name="param"/>.
        /// </summary>
        public abstract Vector3D GetTangent(double param);

        /// <summary>
        /// The unit normal at <paramref name="param"/>: the tangent turned by 90 degrees about Z
        /// (to the right of the direction of travel, seen from +Z).
        /// </summary>
        public Vector3D GetNormal(double param)
        {
            var tangent = GetTangent(param);
            var normal = new Vector3D(tangent.Y, -tangent.X, 0.0);
            if (normal.LengthSquared > 0)
                normal.Normalize();
            return normal;
        }

        /// <summary>
        /// The (fractional) index of the sample at <paramref name="param"/>.
        /// </summary>
        public double ParamToSamplingIndex(double param)
        {
            return Clamp(param) * (_sampledPoints.Count - 1);
        }

        public double SamplingIndexToParam(double index)
        {
            return _sampledPoints.Count < 2 ? 0.0 : Clamp(index / (_sampledPoints.Count - 1));
        }

        /// <summary>
        /// Samples the curve again at <paramref name="numberOfSamples"/> even parameter steps.
        /// </summary>
        public void Resample(int numberOfSamples)
        {
            _sampledPoints.Clear();
            _sampledNormals.Clear();
            for (int i = 0; i < numberOfSamples; i++)
            {
                var param = i / (double)(numberOfSamples - 1);
                _sampledPoints.Add(GetPoint(param));
                _sampledNormals.Add(GetNormal(param));
            }
        }

        protected static double Clamp(double param)
        {
            return param < 0.0 ? 0.0 : (param > 1.0 ? 1.0 : param);
        }
    }
}
