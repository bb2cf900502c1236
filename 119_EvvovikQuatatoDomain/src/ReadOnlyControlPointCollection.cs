/*
 * Wraps positions in ControlPoint objects and exposes them by index, by enumeration and as a
 * sequence of Point3D. The first point acts as a root: setting Position moves every point by the
 * same offset, so the shape stays rigid. Subclasses can observe each point moving through the
 * before and after hooks, and can replace the backing list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    public class ReadOnlyControlPointCollection : IPoint3DList, IEnumerable<ControlPoint>
    {
        private List<ControlPoint> m_ControlPoints;

        #region Accessors

        public int Count => ControlPoints.Count;

        public Point3D Position
        {
            // Reads the first point, so on an empty collection it throws
            // ArgumentOutOfRangeException.
            get { return ControlPoints[0].Position; }
            set { UpdateDependingControlPoints(value); }
        }

        private void UpdateDependingControlPoints(Point3D newPosition)
        {
            // All offsets from the root are computed before any point moves, since moving point 0
            // first would otherwise change the later offsets. For example, with points (0,0,0) and
            // (1,0,0), setting (5,5,5) gives (5,5,5) and (6,5,5). On an empty list nothing runs.
            var rootVectors = ControlPoints.Select(cp => cp.Position - ControlPoints[0].Position).ToArray();
            for (int i = 0; i < ControlPoints.Count; i++)
            {
                OnBeforePositionChanges(ControlPoints[i], rootVectors[i] + newPosition);
                ControlPoints[i].Position = rootVectors[i] + newPosition;
                OnAfterPositionChanges(ControlPoints[i]);
            }
        }

        protected virtual void OnBeforePositionChanges(ControlPoint controlPoint,
            Point3D newPosition)
        {
        }

        protected virtual void OnAfterPositionChanges(ControlPoint controlPoint)
        {
        }

        /// <summary>
        /// The setter lets a subclass swap the backing list as a whole.
        /// </summary>
        protected List<ControlPoint> ControlPoints
        {
            get { return m_ControlPoints; }
            set { m_ControlPoints = value; }
        }

        public IEnumerable<Point3D> Points
        {
            get
            {
                // The projection is lazy, so each enumeration reflects the positions at that
                // moment.
                return ControlPoints.Select(controlPoint => controlPoint.Position);
            }
        }

        public ControlPoint this[int index] => ControlPoints[index];

        #endregion

        #region Contructors

        protected ReadOnlyControlPointCollection()
            : this(new List<Point3D>())
        {
        }

        public ReadOnlyControlPointCollection(IEnumerable<Point3D> positions)
        {
            // Each position gets a new ControlPoint, so the caller's sequence is not kept.
            ControlPoints = new List<ControlPoint>();

            foreach (var position in positions)
            {
                ControlPoints.Add(new ControlPoint(position));
            }
        }

        #endregion

        #region IEnumerable<ControlPoint> Members

        public IEnumerator<ControlPoint> GetEnumerator()
        {
            return ControlPoints.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ControlPoints.GetEnumerator();
        }

        #endregion
    }
}
