using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A CAD/CAM case: meshes (surfaces) with their common transformation.
    /// </summary>
    public interface ICadCamCaseModel : IMediaBaseModelRoot
    {
        bool MeshNormalsFlipped { get; set; }

        Matrix3D Transformation { get; }

        double UniformMeshScalingFactor { get; }

        IEnumerable<IMediaBaseModel> GetAllChildrenModels();

        /// <summary>
        /// Takes over the surfaces read for the case as its children; <paramref name="segmentationThreshold"/>
        /// is the factor the importer scaled their meshes down by (it becomes <see cref="UniformMeshScalingFactor"/>).
        /// </summary>
        void LoadSurfaces(List<ISurfaceModel> surfaces, double segmentationThreshold);
    }
}
