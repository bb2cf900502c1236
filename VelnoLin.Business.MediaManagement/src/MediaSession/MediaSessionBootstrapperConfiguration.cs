using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Registers the station's one <see cref="IMediaSessionManager"/> and the one registrar of the session
    /// previews' workspace icons. The services it stores, reads and locks
    /// sessions with are resolved when first used, so the manager can be built at the start before the modules
    /// register them.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class MediaSessionBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IMediaSessionManager>(() => new MediaSessionManager(
                        () => container.Resolve<IMediaSessionDataService>(),
                        () => container.Resolve<IPatientRegistrationManager>(),
                        () => container.Resolve<IMediaWorkspaceManager>(),
                        () => container.Resolve<IMediaSummaryGateway>(),
                        () => container.Resolve<IMediaSummaryContainerBuilder>(),
                        () => container.Resolve<ILockManager>(),
                        container.Resolve<IOwsEventAggregator>(),
                        container.Resolve<ILoggerService>()))
                    .Singleton();
            });
            container.RegisterSingletonInstance<IMediaSessionIconRegistrar, MediaSessionIconRegistrar>();
        }
    }
}
