using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaModels
{
    /// <summary>
    /// Registers the station's media factory (<see cref="IMediaFactory"/>); the services the models it
    /// makes work with are resolved when a model is made.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class MediaModelsBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IMediaFactory>(() => new MediaFactory(container))
                    .Singleton();
            });
        }
    }
}
