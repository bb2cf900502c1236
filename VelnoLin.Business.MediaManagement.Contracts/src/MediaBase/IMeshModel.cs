using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A triangle mesh medium.
    /// </summary>
    public interface IMeshModel : IMediaBaseModel
    {
        CadCamMeshDescriptor MeshDescriptor { get; set; }

        /// <summary>The vertices (position and texture coordinate) of the mesh.</summary>
        IList<Vertex> Vertices { get; }

        /// <summary>The triangles, each as three indices into <see cref="Vertices"/>.</summary>
        IList<Triangle> TriangleIndices { get; }

        /// <summary>Takes over imported mesh data, replacing the current triangles and vertices.</summary>
        void Import(List<Triangle> triangles, List<Vertex> vertices);
    }
}
