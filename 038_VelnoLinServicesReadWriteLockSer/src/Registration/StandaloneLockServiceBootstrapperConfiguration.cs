using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Registration
{
    /// <summary>
    /// On a standalone station the lock service runs in the application itself: one service instance, which the
    /// application initializes under its name (e.g. "Standalone_LockService") once the container is configured.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client)]
    public class StandaloneLockServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // No name yet (the service takes a generated one until it is initialized) and no periodic ping.
            container.Fluent(config =>
            {
                config
                    .Register<ILockService>(() => new LockService(string.Empty, 0,
                        container.IsTypeRegistered<ILoggerService>() ? container.Resolve<ILoggerService>() : null))
                    .Singleton();
            });
        }
    }
}
