using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// The annotation holding all meshes of a CAD/CAM case in a 3D frame.
    /// </summary>
    public interface IMeshesCaseAnnotationModel : IAnnotationModel
    {
        Matrix3D MeshesTransformation { get; set; }
    }
}
