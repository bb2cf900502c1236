using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A closed polygon in model coordinates, its vertices in order (the last joins the first).
    /// </summary>
    public class PolygonCliFloat
    {
        private readonly List<Point3D> _vertices = new List<Point3D>();

        public PolygonCliFloat()
        {
        }

        public PolygonCliFloat(IEnumerable<Point3D> vertices)
        {
            _vertices.AddRange(vertices);
        }

        public IList<Point3D> Vertices => _vertices;

        public int VertexCount => _vertices.Count;

        public void AddVertex(Point3D vertex)
        {
            _vertices.Add(vertex);
        }
    }
}
