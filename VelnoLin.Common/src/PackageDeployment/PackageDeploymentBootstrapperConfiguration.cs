using System;
using System.IO;
using System.Net.Http;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// The application's package manager: fetches the packages of the server's app services (whose base URL the
    /// "AppServices" group of the service configuration gives) into the station's program data.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host)]
    public class ClientPackageManagerBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        /// <summary>The deployment folder: "Evvovik\PackageDeployment" in the machine's program data.</summary>
        public static string DefaultDeploymentPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", ServerPackageManager.FolderName);

        public override void ConfigureContainer(IOwsContainer container)
        {
            // The base URL is read when the packages are checked, so a missing setting is logged there, not thrown here.
            container.Fluent(config =>
            {
                config
                    .Register<IClientPackageManager>(() => new ClientPackageManager(
                        container.Resolve<ILoggerService>(),
                        () => new HttpClient { BaseAddress = new Uri(ServiceGroupDescriptor.AppServicesBaseUrl + "/") },
                        DefaultDeploymentPath))
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// The package store of the app services' package service (V3PackageController), in the media share.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class ServerPackageManagerBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IServerPackageManager>(() => new ServerPackageManager(container.Resolve<IMediaShare>))
                    .Singleton();
            });
        }
    }
}
