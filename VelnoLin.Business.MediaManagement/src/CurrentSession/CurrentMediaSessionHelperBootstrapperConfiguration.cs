using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.CurrentSession
{
    /// <summary>
    /// Registers the station's one <see cref="ICurrentMediaSessionHelper"/> (the session galleries take it).
    /// The media session manager it watches is resolved when the helper is first asked for.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class CurrentMediaSessionHelperBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<ICurrentMediaSessionHelper>(() => new CurrentMediaSessionHelper(container.Resolve<IMediaSessionManager>()))
                    .Singleton();
            });
        }
    }
}
