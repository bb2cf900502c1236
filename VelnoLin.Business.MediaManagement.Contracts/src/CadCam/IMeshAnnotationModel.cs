using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// The annotation showing one mesh of a CAD/CAM case in a 3D frame.
    /// </summary>
    public interface IMeshAnnotationModel : IAnnotationModel
    {
        string Name { get; set; }

        string Description { get; }

        bool IsVisible { get; set; }

        bool IsSelected { get; set; }

        bool IsFocused { get; set; }

        Color MeshColor { get; set; }

        /// <summary>
        /// The colour the mesh was loaded with; resetting the colour returns to it.
        /// </summary>
        Color DefaultMeshColor { get; }

        CadCamMeshDescriptor ModelType { get; set; }

        bool FlipNormal { get; set; }

        bool SwapVertexOrdering { get; set; }

        IMeshModel MeshModel { get; }

        double Opacity { get; set; }

        bool UseTexture { get; set; }
    }
}
