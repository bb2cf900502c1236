using System;
using System.IO;
using System.Linq;
using Evvovik.Api.Planning.V5.Internal.Metadata;
using Evvovik.Api.Planning.V5.Internal.Other;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.File;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The planning API V5's (118) storage service and volume header cache as its facade registers them in the server's
    /// start, over the Service role's registrations and a media share in a test folder.
    /// </summary>
    public sealed class PlanningFacadeServicesTests : IDisposable
    {
        /// <summary>
        /// One folder per test instance, so runs do not share files. It also serves as the media
        /// share's UNC path.
        /// </summary>
        private readonly string _share = Path.Combine(Path.GetTempPath(), "planning-share-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder exists only once something was written to the share, and Directory.Delete
            // would throw on a missing one.
            if (Directory.Exists(_share))
                Directory.Delete(_share, true);
        }

        [Fact]
        public void ServerRegistrations_BuildTheStorageServiceAndVolumeHeaderCache_WhichReadWhatIsStoredForAVolume()
        {
            using (var server = new OwsContainer())
            {
                // What the bootstrapper adapter registers besides.
                server.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                server.RegisterSingletonInstance<IProbingRegistrar>(ExternalAssemblyResolver.Instance);
                // Bootstrapper configurations are gathered from these assemblies: the namespace
                // repository's, the file store's and the volume header metadata's.
                var factory = new BootstrapperConfigurationFactory(new[] { typeof(NamespaceRepository).Assembly, typeof(FileKeyValueStore).Assembly, typeof(VolumeHeaderMetadata).Assembly });
                foreach (var configuration in factory.GetMappings(new ClientRoleRequirement(RestRole.Service), new PresentationAndRenderingLayerRequirement()))
                    configuration.ConfigureContainer(server);
                // Points the media share at the test folder, so the stored documents land there.
                server.RegisterSingletonInstance(ProxyFake<IMediaShare>.Create(("get_UncPath", args => _share)));
                // The planning API's own registrations for the server context, on top of the
                // role's.
                new BootstrapperApiConfiguration(ModuleExecutionContext.Server, new[] { typeof(StorageService).Assembly }).ConfigureContainer(server);
                var volume = Guid.NewGuid();

                // As the volume model keeps its header when it is saved.
                server.Resolve<INamespaceRepository>().GetNamespaceFor("OWS.Internal.MediaBaseModel").StoreMetadataFor(
                    new VolumeHeaderMetadata { VoxelCountX = 4, VoxelCountY = 5, VoxelCountZ = 6, VoxelSizeX = 0.2, VoxelSizeY = 0.2, VoxelSizeZ = 0.3, BitsPerVoxel = 16, DataBitsPerVoxel = 12 },
                    typeof(IMediaBaseModel), volume);
                var header = server.Resolve<VolumeHeaderDataCache>().Get(volume);
                // DataBitsPerVoxel is 12, not the 16 of BitsPerVoxel, so the check tells the two
                // apart.
                Assert.Equal(new[] { 4, 5, 6, 12 }, new[] { header.VoxelCountX, header.VoxelCountY, header.VoxelCountZ, header.DataBitsPerVoxel });
                // An unknown volume yields null rather than an exception.
                Assert.Null(server.Resolve<VolumeHeaderDataCache>().Get(Guid.NewGuid()));

                var storage = server.Resolve<StorageService>();
                // The anchor carries the volume's Guid, so the plan is stored for the same target
                // as the header.
                var anchor = new UnknownMediaInfo(volume, "CT", DateTime.Now, "Volume3D", new string[0], Guid.NewGuid());
                storage.Save(anchor, "implant-plan", new ProbePlan { Implants = 2 });
                Assert.Equal(new[] { "implant-plan" }, storage.GetKeysFor(anchor));
                Assert.Equal(2, storage.TryLoad<ProbePlan>(anchor, storage.GetKeysFor(anchor).Single()).Implants);

                // Both the namespace's document and the key-value entry, as chunk paths on the media share.
                var paths = server.Resolve<IExternalMetadataRepository>().FindAllPathsForTargets(new[] { volume }).ToList();
                Assert.Equal(2, paths.Count);
                // The returned paths are relative to the share.
                Assert.All(paths, path => Assert.True(File.Exists(Path.Combine(_share, path))));
            }
        }

        /// <summary>
        /// The payload that is saved and loaded back; its one value shows the round trip.
        /// </summary>
        public sealed class ProbePlan
        {
            public int Implants { get; set; }
        }
    }
}
