using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A set of separate line segments in model coordinates, each from a start to an end point.
    /// </summary>
    public class LineSetCLI
    {
        private readonly List<Point3D> _points = new List<Point3D>();

        /// <summary>
        /// Segment end points, two per segment (start, end).
        /// </summary>
        public IList<Point3D> Points => _points;

        public int LineCount => _points.Count / 2;

        public void AddLine(Point3D start, Point3D end)
        {
            _points.Add(start);
            _points.Add(end);
        }

        public void GetLine(int index, out Point3D start, out Point3D end)
        {
            if (index < 0 || index >= LineCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            start = _points[2 * index];
            end = _points[2 * index + 1];
        }

        public void Clear()
        {
            _points.Clear();
        }
    }
}
