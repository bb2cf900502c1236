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

        /// <summary>Set by the editor to turn all meshes about one axis of the case; the renderer carries it out.</summary>
        MeshRotationRequest MeshesRotationRequest { get; set; }

        /// <summary>Set (and reset) by the editor to turn the meshes back to the case's original placement.</summary>
        bool ResetRotationRequest { get; set; }
    }
}
