using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaAspects
{
    /// <summary>
    /// A medium whose geometry can be placed by a transformation (e.g. the meshes of a CAD/CAM case).
    /// </summary>
    public interface ITransformationCapability
    {
        /// <summary>Replaces the transformation of the medium.</summary>
        void SetTransform(Matrix3D transformation);
    }
}
