using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// The geometry of a triangle mesh.
    /// </summary>
    public interface ITriangleMeshModelGeometry
    {
        Vector3D CenterNormal { get; }
    }
}
