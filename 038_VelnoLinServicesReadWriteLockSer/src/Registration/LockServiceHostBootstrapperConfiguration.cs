using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

namespace VelnoLin.Services.ReadWriteLockService.Registration
{
    /// <summary>
    /// On the server the lock service runs in the services' process: one service instance, served under the name that
    /// the stations' and workers' proxies reach (the client's LockClientParticipantsFactory.DefaultRelativeServiceAddress),
    /// publishing the lock changes to the stations.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class LockServiceHostBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public const string ServiceName = "ReadWriteLockService";

        public override void ConfigureContainer(IOwsContainer container)
        {
            // No name yet (the service takes a generated one) and no periodic ping, as on a standalone station; the lock
            // changes go out through the server's notification sending manager.
            container.Fluent(config =>
            {
                config
                    .Register(() => new LockService(string.Empty, 0,
                        container.IsTypeRegistered<ILoggerService>() ? container.Resolve<ILoggerService>() : null,
                        container.Resolve<INotificationSendingManager>()))
                    .Singleton();
            });
            container.RegisterHost<ILockService, LockService>(ServiceName);
        }
    }
}
