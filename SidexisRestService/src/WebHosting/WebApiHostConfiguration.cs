using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.Facade.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// Registers the server's web API registrar and address resolver, which the facades of the API configurations use
    /// while they register their controllers (it comes before those configurations), and the serializer of the data
    /// controllers.
    /// </summary>
    public class WebApiHostConfiguration : OwsBootstrapperConfigurationBase
    {
        private readonly WebApiRegistrar _registrar;

        public WebApiHostConfiguration(WebApiRegistrar registrar)
        {
            _registrar = registrar;
        }

        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IWebApiRegistrar>(_registrar);
            container.RegisterSingletonInstance<IWebApiAddressResolver>(new WebApiAddressResolver());
            // The data controllers read and write what the data service clients send with their serializer (JSON).
            container.RegisterSingletonInstance<ISerializer>(new JsonSerializer());
        }
    }
}
