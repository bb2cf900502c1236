using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// Minimum and maximum X, Y, and Z
    /// values of a 3D mesh.
    /// </summary>
    public class MeshExtent
    {
        /// <summary>
        /// Minimum X, Y, Z.
        /// </summary>
        public Point3D Min { get; set; }

        /// <summary>
        /// Maximum X, Y, Z.
        /// </summary>
        public Point3D Max { get; set; }
    }

    /// <summary>
    /// Holds the outputs from the STL reader.
    /// </summary>
    public class StlReaderOutput
    {
        /// <summary>
        /// XYZ coordinates in double precision.
        /// </summary>
        public List<Point3D> Vertices { get; set; }
        /// <summary>
        /// Normal vectors.
        /// </summary>
        public List<Vector3D> Normals { get; set; }
        /// <summary>
        /// All the indices refer to the vertices
        /// in <see cref="Vertices"/>.
        /// </summary>
        public List<Triangle> Triangles { get; set; }
        /// <summary>
        /// Extent of the 3D mesh.
        /// </summary>
        public MeshExtent MinMaxExtent { get; set; }

        /// <summary>
        /// Lists are kept as passed, not copied, so later changes by the caller show through.
        /// </summary>
        public StlReaderOutput(List<Point3D> vertices, List<Vector3D> normals, List<Triangle> triangles, MeshExtent minMaxExtends)
        {
            Vertices = vertices;
            Normals = normals;
            Triangles = triangles;
            // The extent is taken as given; nothing here checks it against the vertices.
            MinMaxExtent = minMaxExtends;
        }
    }
}
