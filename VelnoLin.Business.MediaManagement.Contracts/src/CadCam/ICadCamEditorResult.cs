using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// What the CAD/CAM editor produced for a case.
    /// </summary>
    public interface ICadCamEditorResult
    {
        List<ICadCamMeshSetting> MeshSettings { get; }

        bool FlipNormals { get; }

        Matrix3D MeshTransformation { get; }
    }
}
