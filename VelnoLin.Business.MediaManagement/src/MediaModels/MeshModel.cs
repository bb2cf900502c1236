using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.MediaModels;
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
    /// A triangle mesh medium: its vertices and triangles (read and written as OBJ) and what it shows
    /// (<see cref="MeshDescriptor"/>, kept as external metadata of the medium).
    /// </summary>
    public class MeshModel : MediaBaseModel, IMeshModel
    {
        /// <summary>The bytes one vertex takes in memory (position and texture coordinate).</summary>
        private const int VertexSizeInBytes = 5 * sizeof(double);

        /// <summary>The bytes one triangle takes in memory (three indices).</summary>
        private const int TriangleSizeInBytes = 3 * sizeof(int);

        /// <summary>
        /// Import and UnloadData replace these lists rather than clearing them, so a list handed
        /// out earlier keeps its old content.
        /// </summary>
        private List<Vertex> _vertices = new List<Vertex>();
        private List<Triangle> _triangles = new List<Triangle>();
        private MeshMetadata _meshMetadata;
        /// <summary>
        /// Set only by the MeshDescriptor setter and cleared once the metadata was stored.
        /// </summary>
        private bool _meshMetadataChanged;

        public MeshModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        public override string DefaultFileType => "OBJ.Mesh";

        public virtual CadCamMeshDescriptor MeshDescriptor
        {
            get => MeshMetadata.MeshDescriptor;
            set
            {
                // Setting the same descriptor again neither marks a change nor raises an event.
                if (MeshMetadata.MeshDescriptor == value)
                {
                    return;
                }

                MeshMetadata.MeshDescriptor = value;
                _meshMetadataChanged = true;
                OnPropertyChanged();
            }
        }

        public virtual IList<Vertex> Vertices
        {
            get
            {
                // Each read loads the data first; the list itself is returned, not a copy.
                Load();
                return _vertices;
            }
        }

        public virtual IList<Triangle> TriangleIndices
        {
            get
            {
                Load();
                return _triangles;
            }
        }

        /// <summary>The box that holds every vertex; empty for a mesh without vertices.</summary>
        public Rect3D Extent
        {
            get
            {
                // Reading the extent loads the data. E.g. vertices at X 1 and 4 give X 1 and SizeX
                // 3.
                var vertices = Vertices;
                if (vertices.Count == 0)
                {
                    return Rect3D.Empty;
                }

                var minX = vertices.Min(vertex => vertex.Position.X);
                var minY = vertices.Min(vertex => vertex.Position.Y);
                var minZ = vertices.Min(vertex => vertex.Position.Z);
                return new Rect3D(minX, minY, minZ,
                    vertices.Max(vertex => vertex.Position.X) - minX,
                    vertices.Max(vertex => vertex.Position.Y) - minY,
                    vertices.Max(vertex => vertex.Position.Z) - minZ);
            }
        }

        /// <summary>
        /// Counts only what is in memory, through the fields, so no load is started. E.g. 1,000
        /// vertices and 2,000 triangles: 1,000 × 40 + 2,000 × 12 = 64,000 bytes.
        /// </summary>
        public override ulong CalculatedMemorySize => (ulong)((long)_vertices.Count * VertexSizeInBytes + (long)_triangles.Count * TriangleSizeInBytes);

        private MeshMetadata MeshMetadata
        {
            get
            {
                if (_meshMetadata == null)
                {
                    // Only a stored medium (Id > 0) has metadata to read; a new one starts empty.
                    // Read once and kept.
                    _meshMetadata = (Id > 0 ? MediaModelMetadata.TryLoadMeshMetadata(NamespaceRepository, Guid) : null) ?? new MeshMetadata();
                }

                return _meshMetadata;
            }
        }

        /// <summary>Takes the triangles and vertices (imported, or read by the loader) in place of the current ones.</summary>
        public virtual void Import(List<Triangle> triangles, List<Vertex> vertices)
        {
            _triangles = triangles ?? throw new ArgumentNullException(nameof(triangles));
            _vertices = vertices ?? throw new ArgumentNullException(nameof(vertices));
            MarkDataChanged();
            OnPropertyChanged(nameof(Vertices));
            OnPropertyChanged(nameof(TriangleIndices));
        }

        /// <summary>Stores the record and what the mesh shows when it changed.</summary>
        public override void Update()
        {
            base.Update();
            // After the base, so the record is stored before the metadata.
            StoreMeshMetadataIfChanged();
        }

        internal override void SaveDataAndRecord()
        {
            base.SaveDataAndRecord();
            StoreMeshMetadataIfChanged();
        }

        /// <summary>
        /// The metadata is kept; only vertices and triangles are dropped.
        /// </summary>
        protected override void UnloadData()
        {
            _vertices = new List<Vertex>();
            _triangles = new List<Triangle>();
        }

        private void StoreMeshMetadataIfChanged()
        {
            // When skipped, the flag stays set, so a later Update or save still stores the change.
            if (!_meshMetadataChanged || Id <= 0 || !IsAllowedToUpdateData)
            {
                return;
            }

            MediaModelMetadata.StoreMeshMetadata(NamespaceRepository, Guid, MeshMetadata);
            _meshMetadataChanged = false;
        }
    }
}
