using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A surface of a CAD/CAM case or face scan: it holds no data of its own but the meshes (and
    /// textures) below it; its geometry is that of its meshes, one after another.
    /// </summary>
    public class SurfaceModel : MediaBaseModel, ISurfaceModel
    {
        public SurfaceModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        /// <summary>What the first mesh of the surface shows; set on every mesh.</summary>
        public CadCamMeshDescriptor MeshDescriptor
        {
            get => Meshes.Select(mesh => mesh.MeshDescriptor).DefaultIfEmpty(CadCamMeshDescriptor.Unknown).First();
            set
            {
                foreach (var mesh in Meshes)
                {
                    mesh.MeshDescriptor = value;
                }

                OnPropertyChanged();
            }
        }

        /// <summary>The vertices of all meshes, in the order of the meshes.</summary>
        public IList<Vertex> Vertices => Meshes.SelectMany(mesh => mesh.Vertices).ToList();

        /// <summary>The triangles of all meshes, their indices shifted to the vertices of <see cref="Vertices"/>.</summary>
        public IList<Triangle> TriangleIndices
        {
            get
            {
                var triangles = new List<Triangle>();
                var offset = 0;
                foreach (var mesh in Meshes)
                {
                    triangles.AddRange(mesh.TriangleIndices.Select(triangle => new Triangle(triangle.X + offset, triangle.Y + offset, triangle.Z + offset)));
                    offset += mesh.Vertices.Count;
                }

                return triangles;
            }
        }

        private IEnumerable<IMeshModel> Meshes => ChildNodes.OfType<IMeshModel>();

        /// <summary>Gives the geometry to the first mesh of the surface; a surface without mesh can't take one.</summary>
        public void Import(List<Triangle> triangles, List<Vertex> vertices)
        {
            var mesh = Meshes.FirstOrDefault()
                       ?? throw new InvalidOperationException($"The surface with Guid '{Guid}' has no mesh to take the geometry.");
            mesh.Import(triangles, vertices);
        }
    }
}
