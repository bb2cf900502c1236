using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Tools;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's patient storage on SQLite and a media share in a temporary folder: deletion cascades to the media,
    /// the patient image, permanent deletion.
    /// </summary>
    public class PatientStorageServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder and its own
        /// SQLite database.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "patients-" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _factory;

        public PatientStorageServiceTests()
        {
            _factory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
        }

        /// <summary>
        /// The factory is disposed before the folder is deleted, so no connection still holds the
        /// database file when the folder goes.
        /// </summary>
        public void Dispose()
        {
            _factory.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task SoftDeletionTagsThePatientsMedia_RestoreUntagsThem_AndPermanentDeletionRemovesRecordsAndFiles()
        {
            var pdata = Directory.CreateDirectory(Path.Combine(_folder, "PDATA")).FullName;
            // The share's repository root is the PDATA folder inside the test folder. Patient
            // files land there.
            File.WriteAllText(Path.Combine(_folder, "MediaShare.config"), $"<RepositoryRoot uncPath=\"{pdata}\" />");
            var share = MediaShare.FromConfiguration(MediaShareConfiguration.Load(Path.Combine(_folder, "MediaShare.config")));
            var media = new MediaBaseDataService(_factory);
            var storage = new PatientStorageService(_factory, media, new FileChunkRepository(share), share);

            var patient = (await storage.SavePatientAsync(new PatientCompactDto { FirstName = "Eva", LastName = "Ost", EntryDate = DateTime.Now }, CancellationToken.None)).ResultValue;
            media.Save(new MediaBaseDto { PatientKey = patient.Key, Name = "pan" });

            Assert.True((await storage.SoftDeletePatientCascadeAsync(patient.Guid, CancellationToken.None)).ResultValue.IsDeleted);
            // While the patient is soft-deleted, the patient's media are tagged as well, and the
            // count leaves tagged media out.
            Assert.Equal(0, media.GetPatientMediaCount(patient.Key));
            await storage.SoftRestorePatientCascadeAsync(patient.Guid);
            Assert.Equal(1, media.GetPatientMediaCount(patient.Key));

            await storage.SavePatientImageAsync(patient.Guid, new MemoryStream(new byte[] { 1, 2, 3 }), CancellationToken.None);
            // The image lives in a folder named "P_" plus the patient key, below the share root.
            var image = Path.Combine(pdata, "P_" + patient.Key, PatientStorageService.PatientImageName);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(image.Replace('\\', Path.DirectorySeparatorChar)));
            Assert.Equal(3, (await storage.TryLoadPatientImageAsync(patient.Guid, CancellationToken.None)).Length);

            // Permanent deletion removes the media records, the image file and the patient record.
            // The three assertions check each of them.
            await storage.DeletePatientPermanentlyAsync(patient.Key);
            Assert.Empty(media.GetAll(0, 10));
            Assert.False(File.Exists(image));
            Assert.Null(new PatientDataService(_factory).GetByKey(patient.Key));
        }
    }
}
