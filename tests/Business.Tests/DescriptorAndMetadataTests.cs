using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Import;
using Evvovik.MediaImExport.GenericImExport.Import;
using Evvovik.MediaStorage;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The media descriptor manager over a descriptor data service, through the archive import's descriptor
    /// factory (137); the metadata namespaces over a chunk service kept in a folder, through the archive import's
    /// metadata importer (137) and the eraser's per-target delete.
    /// </summary>
    public class DescriptorAndMetadataTests : IDisposable
    {
        private readonly string _pdata = Path.Combine(Path.GetTempPath(), "DescriptorAndMetadataTests." + Guid.NewGuid().ToString("N"));
        private readonly FolderChunkService _chunks;
        private readonly MemoryDescriptorDataService _descriptors = new MemoryDescriptorDataService();

        public DescriptorAndMetadataTests()
        {
            _chunks = new FolderChunkService(_pdata);
        }

        public void Dispose()
        {
            if (Directory.Exists(_pdata))
            {
                Directory.Delete(_pdata, true);
            }
        }

        [Fact]
        public void ImportFindsTheStoredDescriptorByItsLogicalName()
        {
            _descriptors.Add(new MediaBaseDescriptorDto
            {
                LogicalName = "Pano",
                Category = MediaCategory.Modality,
                Classification = MediaClassification.RadiationMachine,
                IsXRay = true,
                IsDisplayable = true,
                Localizations = new List<MediaBaseDescriptorLocalizationDto>
                {
                    new MediaBaseDescriptorLocalizationDto { CultureCode = "de", ShortName = "PAN", VerboseName = "Panoramaaufnahme" },
                },
            });
            var factories = new ModelImportFactories(null, null, null, null, new DescriptorManager(_descriptors, () => _chunks));

            var descriptor = factories.GetOrCreateDesciptor(new MediaDescriptorImportInfo
            {
                LogicalName = "Pano",
                Category = MediaCategory.Other,
                Icon = new byte[] { 1 },
                DescriptorLocalizations = new MediaDescriptorLocalizationImportInfo[0],
            });

            Assert.Equal("Pano", descriptor.LogicalName);
            Assert.Equal(MediaCategory.Modality, descriptor.Category);
            Assert.True(descriptor.IsXRay);
            Assert.Equal("PAN", descriptor.DescriptorLocalizations["de"].ShortName);
            Assert.Equal(0, _descriptors.Saves);
        }

        [Fact]
        public void ImportStoresAnUnknownDescriptorWithItsIcon()
        {
            var manager = new DescriptorManager(_descriptors, () => _chunks);
            var factories = new ModelImportFactories(null, null, null, null, manager);
            var icon = new byte[] { 0x89, 0x50, 0x4E, 0x47, 7 };

            factories.GetOrCreateDesciptor(new MediaDescriptorImportInfo
            {
                LogicalName = "Ceph",
                Category = MediaCategory.Modality,
                Classification = MediaClassification.Image,
                IsXRay = true,
                IsDisplayable = true,
                DefaultAnatomicRegions = "Skull",
                Icon = icon,
                DescriptorLocalizations = new[]
                {
                    new MediaDescriptorLocalizationImportInfo { CultureCode = "en", ShortName = "CEPH", VerboseName = "Cephalometric" },
                },
            });

            var stored = _descriptors.GetByLogicalName("Ceph");
            Assert.NotNull(stored);
            Assert.NotEqual(0, stored.Key);
            Assert.Equal("Skull", stored.DefaultAnatomicRegions);
            Assert.Equal("CEPH", stored.Localizations.Single().ShortName);
            Assert.False(string.IsNullOrEmpty(stored.IconPath));

            // Another station's manager reads the descriptor and its icon from the stores.
            var other = new DescriptorManager(_descriptors, () => _chunks);
            var found = other.GetByLogicalName("Ceph");
            Assert.Equal(MediaClassification.Image, found.Classification);
            Assert.Equal("Cephalometric", found.DescriptorLocalizations["en"].VerboseName);
            Assert.Equal(icon, other.TryGetIconData(found, false));
        }

        [Fact]
        public void ExportKeepsTheDescriptorsDefaultAnatomicRegions()
        {
            var descriptor = new MediaBaseDescriptorModel(new MediaBaseDescriptorDto { LogicalName = "Ceph", DefaultAnatomicRegions = "Skull" });
            var toGenx = typeof(ModelImportFactories).Assembly.GetType("Evvovik.MediaImExport.GenericImExport.ExportMappings")
                .GetMethod("ToGenx", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IMediaBaseDescriptorModel) }, null);

            var genx = (MediaDescriptorImExport)toGenx.Invoke(null, new object[] { descriptor });

            Assert.Equal("Skull", genx.DefaultAnatomicRegions);
        }

        [Fact]
        public void UnknownOrDeletedLogicalNamesAreNotFound()
        {
            _descriptors.Add(new MediaBaseDescriptorDto { LogicalName = "Old", IsDeleted = true });
            var manager = new DescriptorManager(_descriptors, () => _chunks);

            Assert.Null(manager.TryGetByLogicalName("Missing"));
            Assert.Null(manager.TryGetByLogicalName("Old"));
            Assert.Throws<KeyNotFoundException>(() => manager.GetByLogicalName("Missing"));
            Assert.Throws<KeyNotFoundException>(() => manager.UpdateIcon("Missing", new byte[] { 1 }));
        }

        [Fact]
        public void ANewDescriptorOfADeletedNameIsStoredOverTheDeletedRecord()
        {
            _descriptors.Add(new MediaBaseDescriptorDto
            {
                LogicalName = "Old",
                IsDeleted = true,
                DeletionDate = DateTime.Today,
                Localizations = new List<MediaBaseDescriptorLocalizationDto>
                {
                    new MediaBaseDescriptorLocalizationDto { Key = 5, CultureCode = "de", ShortName = "ALT", VerboseName = "Alt" },
                },
            });
            var manager = new DescriptorManager(_descriptors, () => _chunks);

            var descriptor = manager.CreateMediaBaseDescriptorModel("Old", MediaCategory.CE, MediaClassification.ViewsetTemplate, false, true,
                new List<MediaDescriptorLocalization> { new MediaDescriptorLocalization(CultureInfo.GetCultureInfo("de"), "NEU", "Neu") }, null, string.Empty);
            manager.SaveMediaBaseDescriptorModel(descriptor);

            var stored = _descriptors.GetAll().Single();
            Assert.Equal(1, stored.Key);
            Assert.False(stored.IsDeleted);
            Assert.Null(stored.DeletionDate);
            Assert.Equal(MediaClassification.ViewsetTemplate, stored.Classification);
            var localization = stored.Localizations.Single();
            Assert.Equal(5, localization.Key);
            Assert.Equal("NEU", localization.ShortName);
            Assert.Equal("NEU", manager.GetByLogicalName("Old").DescriptorLocalizations["de"].ShortName);
        }

        [Fact]
        public void ImportResetsTheMirroringOfStoredRasterImageMetadata()
        {
            var repository = new NamespaceRepository(() => _chunks);
            var image = Guid.NewGuid();
            repository.GetNamespaceFor("OWS.Internal.MediaBaseModel").StoreMetadataFor(
                new RasterImageMetadata { Rotation = 90, Mirroring = AxisAligned2DMirroring.Horizontal }, typeof(IMediaBaseModel), image);

            new MetadataImporter(repository).ResetRasterImageMirroring(image);

            var ns = new NamespaceRepository(() => _chunks).GetNamespaceFor("OWS.Internal.MediaBaseModel");
            var metadata = ns.LoadMetadataFor<IMediaBaseModel, RasterImageMetadata>(image);
            Assert.Equal(90, metadata.Rotation);
            Assert.Equal(AxisAligned2DMirroring.None, metadata.Mirroring);
            Assert.True(ns.HasMetadataFor<IMediaBaseModel, RasterImageMetadata>(image));
            Assert.Null(ns.TryLoadMetadataFor<IMediaBaseModel, RasterImageMetadata>(Guid.NewGuid()));
            Assert.Throws<KeyNotFoundException>(() => ns.LoadMetadataFor<IMediaBaseModel, RasterImageMetadata>(Guid.NewGuid()));
        }

        [Fact]
        public void AcquisitionInfoPatchIsReadBackWithItsPixelStream()
        {
            var repository = new NamespaceRepository(() => _chunks);
            var medium = Guid.NewGuid();
            var pixels = new byte[] { 10, 20, 30, 40 };
            repository.GetNamespaceFor(AcquisitionInfoPatchGateway.MetadataNamespace).StoreMetadataFor(
                new AcquisitionInfoPatch
                {
                    OrientationMarkersBurnedIn = true,
                    Header = new SerializableRasterImageHeader { PixelWidth = 2, PixelHeight = 2, PixelFormat = "Gray8", Stride = 2 },
                    Pixels = (SerializableStream)new MemoryStream(pixels),
                },
                typeof(IMediaBaseModel), medium);

            var patch = new AcquisitionInfoPatchGateway(new NamespaceRepository(() => _chunks)).TryLoadAcquisitionInfoPatch(medium);

            Assert.True(patch.OrientationMarkersBurnedIn);
            Assert.Equal("Gray8", patch.Header.PixelFormat);
            using (var read = new MemoryStream())
            {
                ((Stream)patch.Pixels).CopyTo(read);
                Assert.Equal(pixels, read.ToArray());
            }

            ((Stream)patch.Pixels).Dispose();
            var deleted = repository.GetNamespaceFor(AcquisitionInfoPatchGateway.MetadataNamespace)
                .DeleteMetadataFor(medium, typeof(IMediaBaseModel), typeof(AcquisitionInfoPatch)).ToList();
            Assert.Equal(2, deleted.Count);
            Assert.All(deleted, path => Assert.False(_chunks.Exists(path)));
        }

        [Fact]
        public void DeletingATargetsMetadataRemovesItFromEveryNamespaceOnly()
        {
            var repository = new NamespaceRepository(() => _chunks);
            var medium = Guid.NewGuid();
            var otherMedium = Guid.NewGuid();
            var media = repository.GetNamespaceFor("OWS.Internal.MediaBaseModel");
            var patches = repository.GetNamespaceFor("AcquisitionInfoPatchGateway");
            media.StoreMetadataFor(new RasterImageMetadata { Rotation = 180 }, typeof(IMediaBaseModel), medium);
            patches.StoreMetadataFor(new RasterImageMetadata { Rotation = 270 }, typeof(IMediaBaseModel), medium);
            media.StoreMetadataFor(new RasterImageMetadata { Rotation = 90 }, typeof(IMediaBaseModel), otherMedium);

            var deleted = repository.DeleteMetadata(medium, _pdata).ToList();

            Assert.Equal(2, deleted.Count);
            Assert.All(deleted, path => Assert.False(File.Exists(path)));
            Assert.False(media.HasMetadataFor<IMediaBaseModel, RasterImageMetadata>(medium));
            Assert.False(patches.HasMetadataFor<IMediaBaseModel, RasterImageMetadata>(medium));
            Assert.Equal(90, media.LoadMetadataFor<IMediaBaseModel, RasterImageMetadata>(otherMedium).Rotation);
            Assert.Empty(repository.DeleteMetadata(medium, _pdata));
        }

        [Fact]
        public void OnlyDefinedNamespacesCountAsDefinedAndKeepTheirKeys()
        {
            var repository = new NamespaceRepository(() => _chunks);
            var target = Guid.NewGuid();
            repository.GetNamespaceFor("Used");
            repository.DefineNamespaceFor("Plugin").DefineTypedMetadata(typeof(IMediaBaseModel), typeof(RasterImageMetadata), "Medium", "Display");

            repository.GetNamespaceFor("Plugin").StoreMetadataFor(new RasterImageMetadata(), typeof(IMediaBaseModel), target);

            Assert.False(repository.NamespaceIsDefinedFor("Used"));
            Assert.True(repository.NamespaceIsDefinedFor("Plugin"));
            Assert.EndsWith(Path.Combine("Plugin", "Medium.Display.xml"),
                repository.GetNamespaceFor("Plugin").DeleteMetadataFor(target, typeof(IMediaBaseModel), typeof(RasterImageMetadata)).Single());
        }

        /// <summary>The chunk service over a folder (the patient data).</summary>
        private sealed class FolderChunkService : IChunkService
        {
            private readonly string _root;

            public FolderChunkService(string root)
            {
                _root = root;
            }

            private string Full(string virtualPath) => Path.Combine(_root, virtualPath);

            public string GetVirtualPath(DtoBase dto) => Path.Combine("Descriptors", dto.Key.ToString(CultureInfo.InvariantCulture));

            public void Save(string virtualPath, Stream data)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(virtualPath)));
                using (var file = File.Create(Full(virtualPath)))
                {
                    data.CopyTo(file);
                }
            }

            public Stream Load(string virtualPath) => new MemoryStream(File.ReadAllBytes(Full(virtualPath)));

            public bool Exists(string virtualPath) => File.Exists(Full(virtualPath));

            public void Delete(string virtualPath) => File.Delete(Full(virtualPath));

            public long GetSize(string virtualPath) => new FileInfo(Full(virtualPath)).Length;

            public Task SaveAsync(string virtualPath, Stream data, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<Stream> LoadAsync(string virtualPath, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<string> GetVirtualPathAsync(DtoBase body, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<long> GetSizeAsync(string virtualPath, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task DeleteAsync(string virtualPath, CancellationToken cancellationToken) => throw new NotSupportedException();

            public ulong GetAvailableSpaceInPData() => throw new NotSupportedException();

            public Task<ulong> GetAvailableSpaceInPDataAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
        }

        /// <summary>The descriptor data service over a list; saving gives a new record its key.</summary>
        private sealed class MemoryDescriptorDataService : IMediaBaseDescriptorDataService
        {
            private readonly List<MediaBaseDescriptorDto> _records = new List<MediaBaseDescriptorDto>();

            public int Saves { get; private set; }

            public void Add(MediaBaseDescriptorDto dto)
            {
                dto.Key = _records.Count + 1;
                _records.Add(dto);
            }

            public IList<MediaBaseDescriptorDto> GetAll() => _records.ToList();

            public MediaBaseDescriptorDto GetByLogicalName(string logicalName) => _records.FirstOrDefault(record => record.LogicalName == logicalName);

            public MediaBaseDescriptorDto Save(MediaBaseDescriptorDto item)
            {
                Saves++;
                var existing = _records.FirstOrDefault(record => item.Key != 0 && record.Key == item.Key);
                if (existing != null)
                {
                    _records.Remove(existing);
                    _records.Add(item);
                }
                else
                {
                    Add(item);
                }

                return item;
            }

            public MediaBaseDescriptorDto GetByKey(int key) => _records.FirstOrDefault(record => record.Key == key);

            public Task<IList<MediaBaseDescriptorDto>> GetAllAsync(CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<MediaBaseDescriptorDto> GetByLogicalNameAsync(string logicalName, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<List<MediaBaseDescriptorDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<MediaBaseDescriptorDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<MediaBaseDescriptorDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<MediaBaseDescriptorDto> SaveAsync(MediaBaseDescriptorDto item, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();

            public List<MediaBaseDescriptorDto> GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();

            public MediaBaseDescriptorDto GetByGuid(Guid guid) => throw new NotSupportedException();

            public void Delete(int key) => throw new NotSupportedException();
        }
    }
}
