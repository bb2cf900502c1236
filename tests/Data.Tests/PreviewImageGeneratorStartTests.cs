using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Common.Registration;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The preview image generator (113). Its worker runs in a WPF application and makes the previews with WPF imaging
    /// (the media models' BitmapSource previews, 139's loaders, the frame services), none of which runs under Mono; what
    /// runs here is the worker's selection against the running server and the mappings its start gets for its role.
    /// </summary>
    public class PreviewImageGeneratorStartTests
    {
        private static readonly string GeneratorFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "113_PreviewImageGenerator", "bin", "Debug"));

        [Fact]
        public async Task PatientWithAnImageWithoutPreview_StoredByTheClients_IsWhatTheWorkerSelectsOnTheServer()
        {
            using (var server = await ServerStartTests.RunningServer.StartAsync())
            {
                var logger = new NullLoggerService();
                var saved = await new PatientStorageServiceClient(server.CreateClientConfiguration(), logger).SavePatientAsync(
                    new PatientCompactDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = "Preview", EntryDate = DateTime.Today }, CancellationToken.None);
                var medium = new MediaBaseDto
                {
                    Guid = Guid.NewGuid(), PatientKey = saved.ResultValue.Key, Name = "pan",
                    Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Pan", Category = MediaCategory.XRay }
                };
                using (var info = new MediaStorageInfoFactory().Create(medium, new MemoryStream(Encoding.UTF8.GetBytes("image")), ".dcm", null, null))
                    await new MediaStorageDataServiceClient(server.CreateClientConfiguration(), logger).SaveAsync(info, CancellationToken.None);

                // Workflow.Execute: the first page of patients without a latest media date, then each one's media.
                var query = new AndQueryList();
                query.AddQueryEntry(nameof(PatientCompactDto.LatestMediaDate), null, QueryOperator.IsNull);
                var patients = await new PatientCompactDataServiceClient(server.CreateClientConfiguration(), logger).GetPatientsAsync(0, 10, query, CancellationToken.None);
                var patient = Assert.Single(patients);
                Assert.Equal(saved.ResultValue.Guid, patient.Guid);
                // The patient's read lock, through the lock service the server hosts for the worker's proxy.
                var locks = new ChannelFactory<ILockService>(new BasicHttpBinding(), $"http://127.0.0.1:{server.ServiceHostPort}/VelnoLin/ReadWriteLockService");
                try
                {
                    var lockService = locks.CreateChannel();
                    var workerLock = new[] { new LockRequest(patient.Guid, LockLevel.Medium, LockType.Read) };
                    var stationLock = new[] { new LockRequest(patient.Guid, LockLevel.Write, LockType.Write) };
                    lockService.Register("PreviewImageGenerator");
                    lockService.Register("Station");
                    lockService.AcquireLocks("PreviewImageGenerator", workerLock);
                    Assert.ThrowsAny<FaultException>(() => lockService.AcquireLocks("Station", stationLock));
                    lockService.ReleaseLocks("PreviewImageGenerator", workerLock);
                    lockService.AcquireLocks("Station", stationLock);
                }
                finally
                {
                    locks.Abort();
                }

                var media = new MediaQueryDataService(new MediaBaseDataServiceClient(server.CreateClientConfiguration(), logger))
                    .GetAllFromPatientByKey(patient.Key, default, default);
                var listed = Assert.Single(media);
                Assert.Equal(medium.Guid, listed.Guid);
                Assert.True(string.IsNullOrEmpty(listed.PreviewFilePath) && !listed.IsOutsourced());
                // The kind of model the media factory makes for it, from the stored descriptor (the model itself holds a
                // WPF preview, which Mono cannot load): a 2D image model.
                var descriptor = new DescriptorManager(new MediaBaseDescriptorDataServiceClient(server.CreateClientConfiguration(), logger), () => null)
                    .TryGetByLogicalName(listed.Descriptor.LogicalName);
                Assert.Equal(MediaModelKind.RasterImage, MediaModelKinds.Choose(descriptor.Category, MediaModelKinds.ForModelType(typeof(IMediaBaseModel))));
            }
        }

        [Fact]
        public void StartMappings_ForThePreviewRole_HoldTheMediaManagerAndItsMediaModels()
        {
            // Program.Run: the mappings of its role found in its folder, without the shell.
            var mappings = new BootstrapperConfigurationFactory(GeneratorFolder)
                .GetMappings(new ClientRoleRequirement(RestRole.PreviewImageGen), new PresentationAndRenderingLayerRequirement())
                .Select(m => m.GetType().Name).ToList();

            Assert.Contains(nameof(MediaManagerBootstrapperConfiguration), mappings);
            Assert.Contains(nameof(MediaModelsBootstrapperConfiguration), mappings);
            // What the media factory makes each model with: descriptors, locker, loaders, orders, patients, metadata, render service.
            foreach (var name in new[] { "DescriptorManagerBootstrapperConfiguration", "LockerBootstrapperConfiguration", "MediaStorageBootstrapperConfiguration",
                         "OrderManagementBootstrapperConfiguration", "PatientManagementBootstrapperConfiguration", "NamespaceRepositoryBootstrapperConfiguration",
                         "MediaFrameServicesBootstrapperConfiguration", "FindingClientBootstrapperConfiguration", "ChunkClientBootstrapperConfiguration" })
            {
                Assert.Contains(name, mappings);
            }
        }
    }
}
