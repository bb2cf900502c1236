using System.Linq;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Client.Registration
{
    /// <summary>
    /// Registers the application's lock manager: one client of the registered <see cref="ILockService"/> that
    /// logs through the registered logger service and follows the lock notifications of the registered
    /// notification managers (which the application's own configurations register), and publishes the changes of its
    /// locks as <see cref="LockInfosChangedEvent"/> on the registered event aggregator.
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
                    .Register<ILockManager>(() =>
                    {
                        var lockManager = LockClientParticipantsFactory.CreateLockManager(
                            container.Resolve<ILockService>(),
                            container.Resolve<ILoggerService>(),
                            container.Resolve<INotificationManager>(),
                            container.Resolve<INotificationReceivingManager>());
                        // The station's screens (patients, diagnosis) hear of the locks this station knows through
                        // the application's event aggregator, each time they change here or at another station.
                        lockManager.LocalLocksChanged += (sender, args) => container.Resolve<IOwsEventAggregator>()
                            .GetEvent<LockInfosChangedEvent>()
                            .Publish(new LockInfosChangedEventArgs(lockManager.TryGetHeldLocks(LockOwnerScope.All, null).ToList()));
                        return lockManager;
                    })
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
