/*
 * Defines a point-based measurement built empty, from one point or from a sequence of points,
 * passing int.MaxValue to the base in each case. Its measurement text is always empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Measurement;

namespace Evvovik.Quatato.Domain
{
    public class LineStripMeasurement : PointBasedMeasurement
    {
        public LineStripMeasurement() : base(int.MaxValue)
        {
        }

        public LineStripMeasurement(Point3D initialPosition) : base(int.MaxValue, initialPosition)
        {
        }

        public LineStripMeasurement(IEnumerable<Point3D> positions) : base(int.MaxValue, positions)
        {
        }

        public override String MeasurementText
        {
            get
            {
                // A strip yields no text, however many points it holds.
                return string.Empty;
            }
        }
    }
}
