using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A triangle mesh: vertex positions and normals, and faces as index triples.
    /// </summary>
    public interface ITriangleMeshCli
    {
        IList<Point3D> Positions { get; }

        IList<Vector3D> Normals { get; }

        IList<int> Indices { get; }

        int VertexCount { get; }

        int FaceCount { get; }
    }
}
