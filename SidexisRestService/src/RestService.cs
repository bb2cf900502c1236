using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting;
using SidexisRestService.WebHosting;
using VelnoLin;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Evvovik.Api.AppServices.V2.HiddenFeatures;
using Evvovik.Api.AppServices.V2.Metadata;
using Evvovik.Api.AppServices.V2.Order;
using Evvovik.Api.AppServices.V2.PrivateStorage;
using Evvovik.Api.AppServices.V3.Metadata;
using Evvovik.Api.AppServices.V3.PackageDeployment;

namespace SidexisRestService
{
    /// <summary>
    /// The server side: the product bootstrapper with the server's module role and REST role (so the server-role modules
    /// and the service-role registrations load, and the API facades of the server and the app services register their
    /// controllers), then the web host serving the controllers at the addresses of the service groups.
    /// </summary>
    public sealed class RestService : IDisposable
    {
        /// <summary>
        /// The module role of the server: the modules included in it (<c>IncludeInRoles = "Server"</c>) are loaded.
        /// </summary>
        public const string ModuleRole = "Server";

        private OwsBootstrapper _bootstrapper;
        private IWebHost _webHost;

        /// <summary>
        /// The container the configurations and modules filled; null before <see cref="Start"/>.
        /// </summary>
        public IOwsContainer Container => _bootstrapper?.Container;

        /// <summary>
        /// The certificate the TLS addresses present; null before <see cref="Start"/>.
        /// </summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// The base URLs served (those of the service groups).
        /// </summary>
        public IList<string> Addresses { get; private set; } = new List<string>();

        public void Start()
        {
            if (_bootstrapper != null)
            {
                throw new InvalidOperationException("The server already started.");
            }

            // A service starts in another working folder (e.g. the system folder): the relative paths of its settings
            // (the media share) are taken from the program's folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            var registrar = new WebApiRegistrar();
            _bootstrapper = new OwsBootstrapper(GetConfigurations(registrar), ModuleFilter.CreateAndConfigureBySection(), ModuleExecutionContext.Server)
            {
                Role = ModuleRole
            };
            _bootstrapper.Run();

            // The app services' controllers that no facade registers are served as the app services' (V2, V3).
            registrar.RegisterWebApiHost<V2PrivateStorageFacade>();
            registrar.RegisterWebApiHost<V2InternalFeaturesController>();
            registrar.RegisterWebApiHost<V2MetadataServiceFacade>();
            registrar.RegisterWebApiHost<V2OrderServiceFacade>();
            registrar.RegisterWebApiHost<V3MetadataServiceFacade>();
            registrar.RegisterWebApiHost<V3PackageController>();

            Certificate = ServerCertificate.GetOrCreate();
            var groups = ServiceGroupAddress.ReadConfigured();
            _webHost = RestServiceHost.Create(_bootstrapper.Container, registrar, groups, Certificate);
            _webHost.Start();
            Addresses = groups.Select(g => g.BaseUrl).ToList();
        }

        /// <summary>
        /// The configurations of the service role: the mappings of the assemblies in the program's folder, the web API
        /// registration, and the API configurations of the server and of the app services.
        /// </summary>
        private static IEnumerable<IOwsBootstrapperConfiguration> GetConfigurations(WebApiRegistrar registrar)
        {
            if (RestRoleProvider.Role != OwsRestRole.OwsRestRoles.Service)
            {
                throw new InvalidOperationException("Wrong rest role for the server: " + RestRoleProvider.Role);
            }

            var configurations = new List<IOwsBootstrapperConfiguration>();
            configurations.AddRange(new BootstrapperConfigurationFactory().GetMappings(new ClientRoleRequirement(RestRole.Service), new PresentationAndRenderingLayerRequirement()));
            configurations.Add(new ServerNotificationConfiguration());
            configurations.Add(new WebApiHostConfiguration(registrar));
            configurations.Add(new BootstrapperApiConfiguration(ModuleExecutionContext.Server));
            configurations.Add(new BootstrapperApiConfiguration(ModuleExecutionContext.EvvovikApi));
            return configurations;
        }

        public void Dispose()
        {
            _webHost?.StopAsync().GetAwaiter().GetResult();
            _webHost?.Dispose();
            _webHost = null;
            _bootstrapper?.Shutdown();
        }
    }
}
