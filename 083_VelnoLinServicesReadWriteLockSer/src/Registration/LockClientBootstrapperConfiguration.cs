using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

namespace VelnoLin.Services.ReadWriteLockService.Client.Registration
{
    /// <summary>
    /// Registers the application's lock manager: one client of the registered <see cref="ILockService"/> that
    /// logs through the registered logger service and follows the lock notifications of the registered
    /// notification managers (which the application's own configurations register).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host)]
    public class LockClientBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // Built on first resolve, when the lock service and the notification managers the application
            // configurations register are there.
            container.Fluent(config =>
            {
                config
                    .Register<ILockManager>(() => LockClientParticipantsFactory.CreateLockManager(
                        container.Resolve<ILockService>(),
                        container.Resolve<ILoggerService>(),
                        container.Resolve<INotificationManager>(),
                        container.Resolve<INotificationReceivingManager>()))
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// On a station that reaches the services of its server, the lock service is the server's, reached through a
    /// proxy of the service named <see cref="LockClientParticipantsFactory.DefaultRelativeServiceAddress"/>.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Host, RestRole.PreviewImageGen)]
    public class LockServiceProxyBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterClientProxy<ILockService>(LockClientParticipantsFactory.DefaultRelativeServiceAddress);
        }
    }
}
