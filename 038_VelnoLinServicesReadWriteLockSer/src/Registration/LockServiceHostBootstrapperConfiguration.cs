using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

namespace VelnoLin.Services.ReadWriteLockService.Registration
{
    /// <summary>
    /// On the server the lock service runs in the services' process: one service instance, served under the name that
    /// the stations' and workers' proxies reach (the client's LockClientParticipantsFactory.DefaultRelativeServiceAddress),
    /// publishing the lock changes to the stations; the server's own lock manager is a client of that service instance.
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
                // The server's own lock manager (its erasers lock the media they delete): a client of that one service,
                // named by the server's notification client id as the stations' start names theirs.
                config
                    .Register<ILockManager>(() =>
                    {
                        var lockManager = LockClientParticipantsFactory.CreateLockManager(container.Resolve<LockService>(),
                            container.Resolve<ILoggerService>(), container.Resolve<INotificationManager>(), container.Resolve<INotificationReceivingManager>());
                        lockManager.Initialize(container.Resolve<INotificationReceivingManager>().ClientId);
                        return lockManager;
                    })
                    .Singleton();
            });
        }

        /// <summary>
        /// The host opens with the service's one instance, so once every configuration registered what it takes (the
        /// server's notification services come after the mapped configurations).
        /// </summary>
        public override void InitializeComponents(IOwsContainer container)
        {
            container.RegisterHost<ILockService, LockService>(ServiceName);
        }
    }
}
