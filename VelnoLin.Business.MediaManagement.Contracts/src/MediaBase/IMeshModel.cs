using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A triangle mesh medium.
    /// </summary>
    public interface IMeshModel : IMediaBaseModel
    {
        CadCamMeshDescriptor MeshDescriptor { get; set; }

        IList<Point3D> Vertices { get; }

        IList<int> TriangleIndices { get; }
    }
}
