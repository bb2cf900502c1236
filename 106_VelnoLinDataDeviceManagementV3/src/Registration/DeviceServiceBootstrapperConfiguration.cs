using System.IO;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.DeviceManagement.V3.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the device service (V3) over the server's record
    /// repository, with the quality checks' files on the secure media share (their storage hands the paths relative to
    /// that share to its chunk repository, so the chunk repository it gets is the one of the secure share). The service
    /// is also the controller the server serves at "v3/...", and the device service (V2) that the app services' V2 metadata
    /// takes.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class DeviceServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<DeviceServiceRepositoryFactory>(() => new DeviceServiceRepositoryFactory(container.Resolve<IDataRepository>())).Singleton();
                config.Register<QualityCheckStorage>(() =>
                {
                    var secureMediaShare = container.Resolve<ISecureMediaShare>();
                    return new QualityCheckStorage(new FileChunkRepository(new SecureMediaShareRoot(secureMediaShare)), secureMediaShare);
                }).Singleton();
            });
            container.Register<IDeviceService, V3DeviceService>();
            container.Register<VelnoLin.Api.DeviceService.V2.Types.IDeviceService, V3DeviceService>();
        }

        /// <summary>
        /// The secure media share as the root of a chunk repository.
        /// </summary>
        private sealed class SecureMediaShareRoot : IMediaShare
        {
            private readonly ISecureMediaShare _secureMediaShare;

            public SecureMediaShareRoot(ISecureMediaShare secureMediaShare) => _secureMediaShare = secureMediaShare;

            public string UncPath => _secureMediaShare.UncPath;

            public string GetAcquisitionTempDirectory() => Path.Combine(UncPath, MediaShare.AcquisitionTempFolderName);
        }
    }
}
