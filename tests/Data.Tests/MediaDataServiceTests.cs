using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's media data services on its SQLite database: query lists, paging, deletion tags, and a medium stored
    /// with its files through the media storage service.
    /// </summary>
    public class MediaDataServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder with its
        /// own SQLite database and media share.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _factory;
        private readonly MediaBaseDataService _media;

        public MediaDataServiceTests()
        {
            _factory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
            _media = new MediaBaseDataService(_factory);
        }

        public void Dispose()
        {
            // The factory is disposed before the folder holding its database is deleted
            // recursively.
            _factory.Dispose();
            Directory.Delete(_folder, true);
        }

        private MediaBaseDto Medium(int patientKey, string name, string logicalName, MediaCategory category)
        {
            return _media.Save(new MediaBaseDto
            {
                PatientKey = patientKey,
                Name = name,
                CreationTimeStamp = DateTime.Now,
                InsertionTimeStamp = DateTime.Now,
                Descriptor = new MediaBaseDescriptorDto { LogicalName = logicalName, Category = category }
            });
        }

        [Fact]
        public void QueryLists_FilterThroughTheDescriptor_PageInTheirOrder_AndDeletionTagsFollowThePatient()
        {
            // Patient 7 gets four raster images and one volume. Patient 8 gets one image, which
            // every patient-7 query has to leave out.
            foreach (var name in new[] { "a", "b", "c", "d" })
                Medium(7, name, "XRay2D.Pan", MediaCategory.RasterImage);
            var volume = Medium(7, "v", "XRay3D.Volume.3rdParty", MediaCategory.Volume);
            Medium(8, "other", "XRay2D.Pan", MediaCategory.RasterImage);

            var images = new AndQueryList();
            images.AddQueryEntry(nameof(MediaBaseDto.PatientKey), 7);
            images.AddQueryEntry("Descriptor.Category", MediaCategory.Volume, QueryOperator.NotEqual);
            images.AddOrderByEntry(nameof(MediaBaseDto.Name), QueryOrderType.Descending);
            // The filter leaves a, b, c and d, and descending order gives d, c, b, a. With page
            // size 2 and page index 1 the result is b, a. Reading the arguments as take 2, skip 1
            // would give c, b instead.
            Assert.Equal(new[] { "b", "a" }, _media.SearchMediaBaseDtos(images, 2, 1).Select(m => m.Name));
            // Contains matches a part of the logical name, so only "XRay3D.Volume.3rdParty"
            // qualifies.
            Assert.Single(_media.GetIds(new QueryList().AddQueryEntry("Descriptor.LogicalName", "Volume", QueryOperator.Contains)), volume.Key);
            Assert.Single(_media.GetAll(0, 10), m => m.Descriptor.LogicalName == "XRay3D.Volume.3rdParty");

            // This tags every patient-7 medium, and then only the volume is untagged.
            _media.AddDeletionTagForPatientMedia(7);
            _media.RemoveDeletionTag(volume.Key);
            // The count leaves tagged media out, so patient 7 has one medium left. Patient 8 was
            // never tagged and stays at 1.
            Assert.Equal(1, _media.GetPatientMediaCount(7));
            Assert.Equal(1, _media.GetPatientMediaCount(8));
            // A tagged medium is still found by a search; it only carries a deletion date.
            Assert.NotNull(_media.SearchMediaBaseDtos(new QueryList().AddQueryEntry(nameof(MediaBaseDto.Name), "a"), 10, 0).Single().DeletionDate);
            Assert.Null(_media.GetByKey(volume.Key).DeletionDate);
        }

        [Fact]
        public async Task StoredMedium_IsListedForItsPatient_AndItsFilesAreInTheChunkStorage()
        {
            // The share configuration points at this folder as the repository root.
            var pdata = Directory.CreateDirectory(Path.Combine(_folder, "PDATA")).FullName;
            File.WriteAllText(Path.Combine(_folder, "MediaShare.config"), $"<RepositoryRoot uncPath=\"{pdata}\" />");
            var chunks = new FileChunkRepository(MediaShare.FromConfiguration(MediaShareConfiguration.Load(Path.Combine(_folder, "MediaShare.config"))));
            var storage = new MediaStorageDataService(_media, chunks, new VirtualStorageLocationProvider(), _factory);
            var medium = new MediaBaseDto { PatientKey = 3, Name = "pan", Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Pan" } };

            var stored = await storage.SaveAsync(new MediaStorageInfoFactory().Create(medium, new MemoryStream(Encoding.UTF8.GetBytes("image")), ".dcm",
                new MemoryStream(Encoding.UTF8.GetBytes("preview")), ".png"), CancellationToken.None);

            var listed = _media.SearchMediaBaseDtos(new QueryList().AddQueryEntry(nameof(MediaBaseDto.PatientKey), 3), 10, 0).Single();
            // The stored medium's Guid becomes the listed medium's RootNode.
            Assert.Equal(stored.Guid, listed.RootNode);
            // The path is relative to the share: "P_" plus the patient key, then the Guid in "D"
            // format with the given extension.
            Assert.Equal($"P_3\\{stored.Guid:D}.dcm", listed.FilePath);
            Assert.Equal("image", new StreamReader(chunks.LoadChunk(listed.FilePath)).ReadToEnd());
            Assert.Equal("preview", new StreamReader(chunks.LoadChunk(listed.PreviewFilePath)).ReadToEnd());

            // A preview saved later is named "<guid>.preview.png" and replaces the medium's
            // PreviewFilePath.
            var previewPath = await storage.SavePreviewImageAsync(stored.Guid, new MemoryStream(Encoding.UTF8.GetBytes("png")), Guid.Empty, CancellationToken.None);
            Assert.Equal($"P_3\\{stored.Guid:D}.preview.png", previewPath);
            Assert.Equal(previewPath, _media.GetByGuid(stored.Guid).PreviewFilePath);
            Assert.Equal("png", new StreamReader(chunks.LoadChunk(previewPath)).ReadToEnd());
        }
    }
}
