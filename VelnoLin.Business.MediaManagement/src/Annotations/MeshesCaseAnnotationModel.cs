using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// All meshes of a CAD/CAM case in a 3D frame: their common transformation (that of the case) and
    /// the editor's requests to turn them, which the renderer carries out.
    /// </summary>
    public class MeshesCaseAnnotationModel : AnnotationModelBase, IMeshesCaseAnnotationModel
    {
        private Matrix3D _meshesTransformation = Matrix3D.Identity;
        private MeshRotationRequest _meshesRotationRequest;
        private bool _resetRotationRequest;

        public Matrix3D MeshesTransformation
        {
            get { return _meshesTransformation; }
            set { CompareSetRaiseProperty(ref _meshesTransformation, value); }
        }

        public MeshRotationRequest MeshesRotationRequest
        {
            get { return _meshesRotationRequest; }
            set { CompareSetRaiseProperty(ref _meshesRotationRequest, value); }
        }

        public bool ResetRotationRequest
        {
            get { return _resetRotationRequest; }
            set { CompareSetRaiseProperty(ref _resetRotationRequest, value); }
        }
    }
}
