using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A CAD/CAM case: it holds no data of its own but the surfaces (with their meshes and textures)
    /// below it, their common transformation, whether their normals are flipped, and the factor the
    /// importer scaled them down by (their largest edge) to fit the unit cube.
    /// </summary>
    public class CadCamCaseModel : MediaBaseModel, ICadCamCaseModel, ITransformationCapability
    {
        private Matrix3D _transformation = Matrix3D.Identity;
        private bool _meshNormalsFlipped;
        private double _uniformMeshScalingFactor = 1.0;

        public CadCamCaseModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        public bool MeshNormalsFlipped
        {
            get => _meshNormalsFlipped;
            set
            {
                if (_meshNormalsFlipped == value)
                {
                    return;
                }

                _meshNormalsFlipped = value;
                OnPropertyChanged();
            }
        }

        public Matrix3D Transformation => _transformation;

        public double UniformMeshScalingFactor => _uniformMeshScalingFactor;

        public IEnumerable<IMediaBaseModel> GetAllChildrenModels()
        {
            return MediaBaseModelChildrenExtensions.GetAllChildrenModels(this);
        }

        /// <summary>Adds the surfaces as the case's children; the factor is the one the importer scaled their meshes down by.</summary>
        public void LoadSurfaces(List<ISurfaceModel> surfaces, double segmentationThreshold)
        {
            if (surfaces == null)
            {
                throw new ArgumentNullException(nameof(surfaces));
            }

            foreach (var surface in surfaces)
            {
                AddChild(surface);
            }

            _uniformMeshScalingFactor = segmentationThreshold;
            OnPropertyChanged(nameof(UniformMeshScalingFactor));
        }

        public void SetTransform(Matrix3D transformation)
        {
            _transformation = transformation;
            OnPropertyChanged(nameof(Transformation));
        }
    }
}
