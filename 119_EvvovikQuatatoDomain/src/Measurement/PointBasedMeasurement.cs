/*
 * Abstract base for measurements built from indexed 3D control points, taking its storage and
 * insertion from ControlPointCollection. A capacity is fixed at construction and checked against
 * the starting positions. Subclasses supply the displayed MeasurementText and may redefine when
 * the measurement counts as finishable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain.Properties;
using SA = Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Domain.Measurement
{
    public abstract class PointBasedMeasurement : ControlPointCollection
    {
        private readonly int _maxControlPoints;

        public abstract string MeasurementText { get; }

        protected PointBasedMeasurement(int maxControlPoints)
            : this(maxControlPoints, new List<Point3D>())
        {
        }

        protected PointBasedMeasurement(int maxControlPoints, Point3D initialPosition)
            : this(maxControlPoints, new[] { initialPosition })
        {
        }

        protected PointBasedMeasurement(int maxControlPoints, IEnumerable<Point3D> positions)
            : base(positions)
        {
            // Checked after the base constructor has filled the collection; for example, a
            // capacity of 2 with three starting positions throws.
            if (Count > maxControlPoints)
                throw new ArgumentException("More input positions than MaxControlPoints");

            _maxControlPoints = maxControlPoints;
        }

        public int MaxControlPoints
        {
            get { return _maxControlPoints; }
        }

        public virtual bool CanBeFinished
        {
            // Two points are the default minimum; subclasses may override it.
            get { return Count >= 2; }
        }

        protected override void BeforeInsert(int index, Point3D point)
        {
            // Reached when the collection is already full; the message shows both the limit and
            // the current count.
            if (this.Count >= this.MaxControlPoints)
                MessageBox.Show("Another point cannot be added to the MeasurementBase object. MaxControlPoints = " + this.MaxControlPoints.ToString() + ", Count = " + this.Count.ToString());
        }
    }
}
